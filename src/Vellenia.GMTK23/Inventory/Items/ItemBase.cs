/*
 * Base item component that holds an inspector-set icon and price; subclasses supply only the
 * ItemType.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items
{
    public abstract class ItemBase : MonoBehaviour, IItem
    {
        [SerializeField] private Sprite _icon;
        [SerializeField] private int _price;

        public abstract ItemType ItemType { get; }

        public Sprite Icon => _icon;

        public int Price => _price;
    }
}
