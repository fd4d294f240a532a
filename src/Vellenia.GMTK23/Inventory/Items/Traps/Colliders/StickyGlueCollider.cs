/*
 * Glue spot that is used up on the first NPC to touch it. It slows that NPC once by multiplying
 * its speed, for example 4 × 0.5 = 2.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Traps.Colliders
{
    public class StickyGlueCollider : MonoBehaviour
    {
        [SerializeField] private float _slownDown = 0.5f;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("NPC"))
            {
                return;
            }

            var character = other.gameObject.GetComponentInParent<NPCs.INpcCharacter>();
            if (character == null)
            {
                return;
            }

            if (character.IsGlued)
            {
                // A character that is already glued still uses up the glue but is not slowed a
                // second time.
                Destroy(gameObject);
                return;
            }
            
            character.CurrentMovementSpeed *= _slownDown;
            character.IsGlued = true;
            Destroy(gameObject);
        }
    }
}
