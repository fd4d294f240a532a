/*
 * Base for items whose ItemType is Obstacle.
 */
namespace Vellenia.GMTK23.Inventory.Items
{
    public abstract class ObstacleItem : ItemBase
    {
        public override ItemType ItemType => ItemType.Obstacle;
    }
}
