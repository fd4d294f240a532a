/*
 * Serializable tooltip content for an item: the item itself plus its title, description and price
 * as text.
 */
using Vellenia.GMTK23.Inventory.Items;
using UnityEngine;

namespace Vellenia.GMTK23.UserInterface
{
    [System.Serializable]
    public struct TooltipData
    {
        public ItemBase Item;
        public string Title;
        public string Description;
        public string Price;
    }
}
