/*
 * Item action applied to a whole set of NPC characters at once.
 */
using System.Collections.Generic;
using Vellenia.GMTK23.NPCs;

namespace Vellenia.GMTK23.Inventory.Actions
{
    public interface ITargetAll
    {
        void Apply(IEnumerable<INpcCharacter> characters);
    }
}
