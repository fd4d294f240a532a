/*
 * Item action applied to a single NPC character.
 */
using Vellenia.GMTK23.NPCs;

namespace Vellenia.GMTK23.Inventory.Actions
{
    public interface ISingleTarget
    {
        void Apply(INpcCharacter character);
    }
}
