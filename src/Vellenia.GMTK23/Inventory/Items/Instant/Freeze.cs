/*
 * Stuns a single character. It zeroes the character's speed, flags it as slowed, reports the stun
 * through OnStun, and calls ResetMovementSpeed after the inspector-set duration.
 */
using Vellenia.GMTK23.Inventory.Actions;
using Vellenia.GMTK23.NPCs;
using Vellenia.Timers;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Instant
{
    public class Freeze : InstantItem, ISingleTarget
    {
        [SerializeField] private int _stunDuration = 10;

        public void Apply(INpcCharacter character)
        {
            character.CurrentMovementSpeed = 0;
            character.IsSlowedDown = true;
            character.OnStun(_stunDuration);
            InvokeAfter.Create(_stunDuration, () =>
            {
                character.ResetMovementSpeed();
            });
        }
    }
}
