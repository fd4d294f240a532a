/*
 * Tests whether any bit of value is also set in flags.
 */
namespace Vellenia.GameCore.Helpers
{
    public static class FlagsHelper
    {
        public static bool IsSet(this int flags, int value)
        {
            return (flags & value) != 0;
        }
    }
}
