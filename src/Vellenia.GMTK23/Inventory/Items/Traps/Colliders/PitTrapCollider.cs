/*
 * Stops an NPC that enters the pit for the inspector-set duration. The pit is hidden straight away
 * so no other NPC triggers it. It is destroyed when the timer restores the NPC's speed.
 */
using Vellenia.GMTK23.NPCs;
using Vellenia.Timers;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Traps.Colliders
{
    public class PitTrapCollider : MonoBehaviour
    {
        [SerializeField] private int _stunDuration = 20;
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("NPC"))
            {
                return;
            }

            var character = other.gameObject.GetComponentInParent<INpcCharacter>();
            if (character == null)
            {
                return;
            }

            character.CurrentMovementSpeed = 0;
            InvokeAfter.Create(_stunDuration, () =>
            {
                character.ResetMovementSpeed();
                Destroy(gameObject);
            });
            
            // Deactivating the object stops further trigger calls at once; the pending timer still
            // restores the speed and destroys the object.
            gameObject.SetActive(false);
        }
    }
}
