/*
 * Stuns every character it is given. It zeroes their speed, sets IsSlowedDown, reports the stun
 * duration through OnStun, and starts a separate timer per character that calls ResetMovementSpeed
 * once the duration ends.
 */
using System.Collections.Generic;
using Vellenia.GMTK23.Inventory.Actions;
using Vellenia.GMTK23.NPCs;
using Vellenia.Timers;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Instant
{
    public class Earthquake : InstantItem, ITargetAll
    {
        [SerializeField] private float _stunDuration = 5;

        public void Apply(IEnumerable<INpcCharacter> characters)
        {
            foreach (var character in characters)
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
}
