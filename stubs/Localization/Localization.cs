// Stand-in for Unity's Localization package: a LocalizedString names a table entry and, with no string tables
// here, reads as that entry's key; LocalizeStringEvent hands it on through OnUpdateString.
using System;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public string TableEntryReference;

        public LocalizedString()
        {
        }

        /// <summary>
        /// The table reference is ignored and only the entry is kept, whereas Unity's
        /// LocalizedString keeps both to find the entry in that table.
        /// </summary>
        public LocalizedString(string tableReference, string tableEntryReference)
        {
            TableEntryReference = tableEntryReference;
        }

        public string GetLocalizedString() => TableEntryReference;
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField]
        private LocalizedString _stringReference;

        public UnityEvent<string> OnUpdateString = new();

        public LocalizedString StringReference
        {
            get => _stringReference;
            set
            {
                _stringReference = value;
                OnUpdateString.Invoke(value?.GetLocalizedString());
            }
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalizationSettings : ScriptableObject
    {
        private static readonly LocalizationSettings Instance = CreateInstance<LocalizationSettings>();

        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation => new(Instance);
    }
}
