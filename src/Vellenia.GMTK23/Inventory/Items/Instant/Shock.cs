/*
 * Resets the puzzle progress of a chosen NPC. CheckConstraint has to run first, because it stores
 * the puzzle from the NPC's target, and Apply then resets that stored puzzle and ignores its own
 * argument.
 */
using Vellenia.GMTK23.Inventory.Actions;
using Vellenia.GMTK23.Inventory.Constraints;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Puzzles;

namespace Vellenia.GMTK23.Inventory.Items.Instant
{
    public class Shock : InstantItem, ISingleTarget, INpcRequire
    {
        private IPuzzle _puzzle;

        public void Apply(INpcCharacter character)
        {
            _puzzle?.ResetProgress();
        }

        public bool CheckConstraint(INpcCharacter npcCharacter)
        {
            _puzzle = npcCharacter.Target.GetComponent<IPuzzle>();
            return _puzzle != null && npcCharacter.IsSolvingPuzzle;
        }
    }
}
