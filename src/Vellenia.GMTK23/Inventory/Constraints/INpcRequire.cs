/*
 * Returns whether a given NPC satisfies an item's usage constraint.
 */
using Vellenia.GMTK23.NPCs;

namespace Vellenia.GMTK23.Inventory.Constraints
{
    public interface INpcRequire
    {
        bool CheckConstraint(INpcCharacter npcCharacter);
    }
}
