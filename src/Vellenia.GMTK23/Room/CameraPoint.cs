/*
 * Marks a spot the camera can travel to. MoveCamera starts a coroutine that slides the camera
 * toward this object's X and Y at a fixed speed while keeping the camera's Z, then raises
 * CameraPointReached.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Vellenia.GMTK23.Room
{
    public class CameraPoint: MonoBehaviour
    {
        [SerializeField] private float _movementSpeed = 2.5f;

        public event EventHandler CameraPointReached;
        public void MoveCamera(Camera cameraToMove)
        {
            StartCoroutine(MoveCameraCoroutine(cameraToMove));
        }

        private IEnumerator MoveCameraCoroutine(Camera toMove)
        {
            var targetPosition = transform.position;
            var currentPosition = toMove.transform.position;
            // Target Z is copied from the camera because every step keeps the camera's Z; with
            // differing Z values the loop condition could never become false.
            targetPosition.z = currentPosition.z;

            while (currentPosition != targetPosition)
            {
                // At 2.5 units per second and a 0.02 s frame, the camera moves 0.05 units per
                // step; MoveTowards lands exactly on the target on the final step, which ends the
                // loop.
                var newPosition = Vector3.MoveTowards(currentPosition, targetPosition, _movementSpeed * Time.deltaTime);
                newPosition.z = currentPosition.z; // Z should stay the same.
                toMove.transform.position = newPosition;
                currentPosition = newPosition;
                yield return null;
            }

            toMove.transform.position = targetPosition;
            CameraPointReached?.Invoke(this, EventArgs.Empty);
        }
    }
}
