/*
 * Common item data: its ItemType category, icon sprite and integer price.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Inventory
{
    public interface IItem
    {
        ItemType ItemType { get; }
        Sprite Icon { get; }
        int Price { get; }
    }

    public enum ItemType {Obstacle, InstantEffect, Trap}
}
