/*
 * Marks a property of a persistent class whose value SaveDataManager stores.
 */
using System;

namespace Vellenia.GMTK23.Saving.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PersistentPropertyAttribute: Attribute
    {
        
    }
}
