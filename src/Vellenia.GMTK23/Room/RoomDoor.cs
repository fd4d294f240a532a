/*
 * Trigger that raises NpcEntered with the INpcCharacter found on or above a collider tagged "NPC".
 * Untagged colliders, and tagged ones with no such component in their parents, are ignored.
 */
using System;
using Vellenia.GMTK23.NPCs;
using UnityEngine;

namespace Vellenia.GMTK23.Room
{
    public class RoomDoor : MonoBehaviour
    {
        public event EventHandler<INpcCharacter> NpcEntered;
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("NPC"))
            {
                return;
            }

            var pawn = other.gameObject.GetComponentInParent<INpcCharacter>();
            if (pawn == null)
            {
                return;
            }
            NpcEntered?.Invoke(this, pawn);
        }
    }
}
