/*
 * Marks a class for SaveDataManager, which saves the GameContext service of that type.
 */
using System;

namespace Vellenia.GMTK23.Saving.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PersistentClassAttribute: Attribute
    {
        
    }
}
