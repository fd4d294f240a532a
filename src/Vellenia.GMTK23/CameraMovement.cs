/*
 * Pans the object it sits on in the XY plane. FixedUpdate samples the Vertical and Horizontal
 * input axes, and Update moves the object by them at _movementSpeed units per second.
 * TriggerMovement can set DisableInput and write the axes through the setters instead.
 */
using UnityEngine;

namespace Vellenia.GMTK23
{
    public class CameraMovement: MonoBehaviour
    {
        [SerializeField]
        private float _movementSpeed = 5f;
        
        private float _vertical;
        private float _horizontal;
        
        public float Vertical {set { _vertical = value; }}
        public float Horizontal {set { _horizontal = value; }}
        private bool IsMoving => _vertical != 0 || _horizontal != 0;

        public bool DisableInput { get; set; } = false;
        
        public void FixedUpdate()
        {
            ReadInput();
        }

        private void ReadInput()
        {
            // While input is disabled the stored axes are left alone, so values pushed in by
            // TriggerMovement are not overwritten by the keyboard.
            if(DisableInput)
                return;
            
            _vertical = Input.GetAxisRaw("Vertical");
            _horizontal = Input.GetAxisRaw("Horizontal");
        }
        
        private void Update()
        {
            // With speed 5 and both axes at 1, the offset per second is (5, 5, 0), about 7.07
            // units diagonally.
            if(IsMoving)
                transform.position += new Vector3(_horizontal, _vertical, 0) * (_movementSpeed * Time.deltaTime);
        }
    }
}
