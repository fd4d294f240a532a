/*
 * Pairs a persisted type's name with its stored values as strings. SaveDataManager's editor
 * buttons keep one per type to view raw save data and write it back.
 */
using System;
using System.Collections.Generic;

namespace Vellenia.GMTK23.Saving.Debugging
{
    [Serializable]
    public struct PersistentClassData
    {
        public PersistentClassData(string name, Dictionary<string, string> data)
        {
            Name = name;
            Data = data;
        }
        
        public string Name { get; }
        public Dictionary<string, string> Data { get; set; }
    }
}
