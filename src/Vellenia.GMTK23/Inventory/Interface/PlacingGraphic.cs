/*
 * Turns a release of the pointer over the placement surface into a choice. The screen point
 * becomes a world point and then a grid cell relative to the room's origin. An NPC standing in
 * that cell raises TargetSelected. Otherwise an empty cell raises PositionSelected with the world
 * point. Both NpcManager and RoomManager must be assigned before the first release.
 */
using System;
using System.Linq;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.NPCs;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vellenia.GMTK23.Inventory.Interface
{
    public class PlacingGraphic : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Camera _camera;

        public event EventHandler<Vector2> PositionSelected;
        public event EventHandler<INpcCharacter> TargetSelected;

        public bool Active
        {
            set => gameObject.SetActive(value);
        }

        public NpcManager NpcManager { get; set; }
        public RoomManager RoomManager { get; set; }

        private void Awake()
        {
            _camera = Camera.main;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            var worldPoint = _camera.ScreenToWorldPoint(eventData.position);
            // Subtracting the room's position makes the cell local to the room, so rooms placed
            // away from the world origin still line up with their own grid.
            var gridPosition = Layout.ConvertToGrid(worldPoint - RoomManager.transform.position);

            var character = NpcManager.Characters.FirstOrDefault(x => x.GridPosition == gridPosition);
            if (character != null)
            {
                TargetSelected?.Invoke(this, character);
                return;
            }

            // An occupied cell with no NPC in it produces no event.
            if (!RoomManager.IsEmpty(gridPosition))
            {
                return;
            }

            PositionSelected?.Invoke(this, worldPoint);
        }
    }
}
