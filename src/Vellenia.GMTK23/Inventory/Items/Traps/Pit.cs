/*
 * Trap item that only supplies the pit prefab; nothing happens when it is placed.
 */
using Vellenia.GMTK23.Inventory.Actions;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Traps
{
    public class Pit : TrapItem, IPlacePrefab
    {
        [SerializeField] private GameObject _prefab;

        public GameObject Prefab => _prefab;

        public void PrefabPlaced() { }
    }
}
