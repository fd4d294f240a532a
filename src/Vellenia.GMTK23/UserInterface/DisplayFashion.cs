/*
 * Whether a value is shown alone or together with its maximum.
 */
namespace Vellenia.GMTK23.UserInterface
{
    public enum DisplayFashion
    {
        CurrentValue,
        CurrentValueWithMaximum
    }
}
