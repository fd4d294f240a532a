namespace Vellenia.GMTK23.Inventory.Items
{
    /// <summary>
    /// Base for trap items. It fixes ItemType to Trap for every subclass.
    /// </summary>
    public abstract class TrapItem : ItemBase
    {
        public override ItemType ItemType => ItemType.Trap;
    }
}
