/*
 * Item action that supplies a prefab to place and is told once it has been placed.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Actions
{
    public interface IPlacePrefab
    {
        GameObject Prefab { get; }
        
        void PrefabPlaced();
    }
}
