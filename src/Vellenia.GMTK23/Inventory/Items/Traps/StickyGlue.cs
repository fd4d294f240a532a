/*
 * Trap item that supplies the glue prefab and a charge count, 10 by default, which other code can
 * read and change.
 */
using Vellenia.GMTK23.Inventory.Actions;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Traps
{
    public class StickyGlue : TrapItem, IPlaceMultiplePrefab
    {
        [SerializeField] private GameObject _prefab;

        [SerializeField] private int _charges = 10;

        public GameObject Prefab => _prefab;

        public int Charges
        {
            get => _charges;
            set => _charges = value;
        }

        public void PrefabPlaced() { }
    }
}
