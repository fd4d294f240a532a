/*
 * Screen-edge hover zone for panning the camera. When the pointer enters, it turns off
 * CameraMovement's keyboard reading and pushes +1 or -1 on the configured axis. When the pointer
 * leaves, it turns reading back on and zeroes that axis, so each zone drives one axis only.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Vellenia.GMTK23
{
    public class TriggerMovement: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private CameraMovement _cameraMovement;
        
        [SerializeField] private Axis _axis;
        [SerializeField] private Direction _direction;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Disabling input first stops CameraMovement's FixedUpdate from replacing the value
            // set below with the keyboard axes.
            _cameraMovement.DisableInput = true;

            var directionMultiplier = 1;
            
            // Positive keeps 1 and Negative gives -1; for example, Vertical with Negative sets
            // Vertical to -1, panning down.
            switch (_direction)
            {
                case Direction.Positive:
                    break;
                case Direction.Negative:
                    directionMultiplier *= -1;
                    break;
                default:
                    // Thrown for a value outside the enum, such as one cast from an out-of-range
                    // integer.
                    throw new ArgumentOutOfRangeException();
            }

            switch (_axis)
            {
                case Axis.Horizontal:
                    _cameraMovement.Horizontal = directionMultiplier;
                    break;
                case Axis.Vertical:
                    _cameraMovement.Vertical = directionMultiplier;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    
        public void OnPointerExit(PointerEventData eventData)
        {
            // Only this zone's axis is cleared; an axis set by another zone keeps its value.
            _cameraMovement.DisableInput = false;
            
            switch (_axis)
            {
                case Axis.Horizontal:
                    _cameraMovement.Horizontal = 0;
                    break;
                case Axis.Vertical:
                    _cameraMovement.Vertical = 0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }
    
        public enum Direction
        {
            Positive,
            Negative
        }
    }
}
