/*
 * Base for items whose ItemType is InstantEffect.
 */
namespace Vellenia.GMTK23.Inventory.Items
{
    public abstract class InstantItem : ItemBase
    {
        public override ItemType ItemType => ItemType.InstantEffect;
    }
}
