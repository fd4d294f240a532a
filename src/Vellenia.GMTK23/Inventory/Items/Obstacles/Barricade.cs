/*
 * Obstacle item that supplies the barricade prefab to place and posts an ObstaclePlaced message on
 * the mediator once placement is reported. The mediator is fetched in Awake.
 */
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Inventory.Actions;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Obstacles
{
    public class Barricade : ObstacleItem, IPlacePrefab
    {
        [SerializeField] private GameObject _obstaclePrefab;

        private Mediator _mediator;
        
        public GameObject Prefab => _obstaclePrefab;
        
        private void Awake()
        {
            _mediator = GameContext.GetService<Mediator>();
        }

        public void PrefabPlaced()
        {
            _mediator.Notify(new ObstaclePlaced());
        }
    }
}
