/*
 * Prefab-placing action that also exposes a settable Charges count.
 */
namespace Vellenia.GMTK23.Inventory.Actions
{
    public interface IPlaceMultiplePrefab : IPlacePrefab
    {
        int Charges { get; set; }
    }
}
