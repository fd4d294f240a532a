/*
 * Saves and restores selected properties of game services through ObscuredFilePrefs. Classes
 * marked PersistentClass, along with their PersistentProperty properties, are found by reflection,
 * and each type's values are flattened into one JSON object stored under the type's name.
 * LoadAsync must run first: it finds the types, reads the file and pushes stored values into the
 * matching GameContext services. Save and SaveAll only work on types found that way. Saving also
 * happens on pause and on focus loss, and the Button_ methods give the editor a raw string view of
 * the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.Storage;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Extensions;
using Vellenia.GMTK23.Saving.Attributes;
using Vellenia.GMTK23.Saving.Debugging;
using UnityEngine;

namespace Vellenia.GMTK23.Saving
{
    public class SaveDataManager: MonoBehaviour
    {
        /// <summary>
        /// Each persistent type mapped to its marked properties, public or not. Filled by
        /// GetSavedTypes, it serves as the list of types for every save, load and reset.
        /// </summary>
        private readonly Dictionary<Type, List<PropertyInfo>> _savedTypes = new ();
        /// <summary>
        /// Editor snapshot with one entry per type, holding its stored values as strings; filled by
        /// Button_LoadData.
        /// </summary>
        private readonly List<PersistentClassData> _savedData = new ();

        /// <summary>
        /// Fallback read for a type with nothing stored yet: a JSON object with no entries.
        /// </summary>
        private const string EmptyJson = "{}";

        #region Editor
        public void Button_LoadData()
        {
            // Awake is called directly so the prefs are initialized even when the component's
            // Awake has not run. The clear before GetSavedTypes is needed because that method adds
            // with Dictionary.Add, which throws on a type already present.
            Awake();
            ObscuredFilePrefs.LoadPrefs();
            _savedData.Clear();
            _savedTypes.Clear();
            GetSavedTypes();
            
            foreach (var (type, _) in _savedTypes)
            {
                var obscuredDictionary = ObscuredFilePrefs.Get<string>(type.Name, EmptyJson);
                var data = obscuredDictionary.DictionaryFromJson<string, string>();
                _savedData.Add(new (type.Name, data));
            }
        }
        
        public void Button_SaveData()
        {
            foreach (var classData in _savedData)
            {
                ObscuredFilePrefs.Set(classData.Name, classData.Data.ToJson());
            }

            ObscuredFilePrefs.Save();
            // Reloads after saving so the snapshot shows what was written.
            Button_LoadData();
        }

        #endregion


        private void Awake()
        {
            // Stores data in the persistent data folder, checks its integrity and locks it to this
            // device; the handlers below only log failures as errors.
            ObscuredFilePrefs.Init(new ObscuredFileSettings
            {
                AutoSave = true,
                LocationKind = ObscuredFileLocation.PersistentData,
                ValidateDataIntegrity = true,
                DeviceLockSettings = new DeviceLockSettings(DeviceLockLevel.Strict, DeviceLockTamperingSensitivity.Normal)
            }, false);
            // Removing the handlers before adding them keeps one subscription each, even when
            // Awake runs again through Button_LoadData.
            ObscuredFilePrefs.NotGenuineDataDetected -= ObscuredFilePrefsOnNotGenuineDataDetected;
            ObscuredFilePrefs.DataFromAnotherDeviceDetected -= ObscuredFilePrefsOnDataFromAnotherDeviceDetected;
            ObscuredFilePrefs.NotGenuineDataDetected += ObscuredFilePrefsOnNotGenuineDataDetected;
            ObscuredFilePrefs.DataFromAnotherDeviceDetected += ObscuredFilePrefsOnDataFromAnotherDeviceDetected;
            DeviceIdHolder.ForceLockToDeviceInit();
        }
        
        private void ObscuredFilePrefsOnDataFromAnotherDeviceDetected()
        {
            Debug.LogError("Data from another device detected!");
        }

        private void ObscuredFilePrefsOnNotGenuineDataDetected()
        {
            Debug.LogError("Not genuine data detected!");
        }
        
        /// <summary>
        /// Finds the persistent types, reads the file and applies the values, in that order and all
        /// synchronously; the returned task is already complete.
        /// </summary>
        public System.Threading.Tasks.Task LoadAsync()
        {
            GetSavedTypes();
            
            ObscuredFilePrefs.LoadPrefs();
            
            LoadTypesData();

            return System.Threading.Tasks.Task.CompletedTask;
        }
        
        private void GetSavedTypes()
        {
            // Only assemblies whose full name starts with the prefix are scanned, and only their
            // types that carry PersistentClass.
            var savedProperties = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.FullName.StartsWith("Vellenia.Arcade"))
                .SelectMany(assembly => assembly.DefinedTypes
                    .Where(type => type.GetCustomAttribute<PersistentClassAttribute>() != null));
            
            foreach (var type in savedProperties)
            {
                // Properties are taken per type, instance members only, public and non-public,
                // keeping those that carry PersistentProperty.
                _savedTypes.Add(type, type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.GetCustomAttribute<PersistentPropertyAttribute>() != null)
                    .ToList());
            }
        }

        private void LoadTypesData()
        {
            foreach (var (type, properties) in _savedTypes)
            {
                // Values are read from and written to the object GameContext returns for this
                // type.
                var service = GameContext.GetService(type);
                var obscuredDictionary = ObscuredFilePrefs.Get<string>(type.Name, EmptyJson);
                var data = obscuredDictionary.DictionaryFromJson<string, object>();

                // Optional hooks let the service prepare before its properties are set and react
                // after.
                if (service is IBeforePersistentLoad before)
                    before.BeforePersistentLoad();
                
                foreach (var property in properties)
                {
                    // A dictionary property is not replaced. Its existing entries are updated in
                    // place from top-level JSON keys matching each key's ToString, and saved keys
                    // the dictionary lacks are ignored.
                    if(property.PropertyType.ImplementsInterface(typeof(System.Collections.IDictionary)))
                    {
                        var dictionary = property.GetValue(service) as System.Collections.IDictionary;

                        // The last generic argument is the value type, for example int for
                        // Dictionary<string, int>; each stored value is converted to it.
                        var dictionaryType = dictionary.GetType().GetGenericArguments().Last();
                        
                        // Keys are copied to a list first, because assigning through the indexer
                        // while enumerating Keys would throw.
                        foreach (var key in dictionary.Keys.OfType<object>().ToList())
                        {
                            if (data.TryGetValue(key.ToString(), out var innerData))
                                dictionary[key] = Convert.ChangeType(innerData, dictionaryType);
                        }

                        property.SetValue(service, dictionary);
                    }
                    else
                    {
                        // Plain properties are matched by name; a name missing from the data
                        // leaves the current value as it is.
                        if(data.TryGetValue(property.Name, out var innerData))
                            property.SetValue(service, Convert.ChangeType(innerData, property.PropertyType));
                    }
                }

                if (service is IAfterPersistentLoad after)
                    after.AfterPersistentLoad();
            }
        }

        public void SaveAll()
        {
            foreach (var type in _savedTypes.Keys)
            {
                Save(type);
            }
        }

        /// <summary>
        /// Requires the type to be in _savedTypes, otherwise the indexer throws. Dictionary entries
        /// are flattened next to plain properties, so a property Coins = 5 and a dictionary {
        /// Level1: 3 } are stored as one object {Coins: 5, Level1: 3}. A key string equal to a
        /// property name or to another key makes Add throw.
        /// </summary>
        public void Save(Type type)
        {
            var service = GameContext.GetService(type);
            var dictionary = new Dictionary<string, object>();

            foreach (var property in _savedTypes[type])
            {
                if (property.PropertyType.ImplementsInterface(typeof(System.Collections.IDictionary)))
                {
                    var innerDictionary = property.GetValue(service) as System.Collections.IDictionary;

                    foreach (System.Collections.DictionaryEntry de in innerDictionary)
                    {
                        dictionary.Add(de.Key.ToString(), de.Value);
                    }
                    
                    continue;
                }
                
                dictionary.Add(property.Name, property.GetValue(service));
            }
            
            // Only sets the entry; writing it to disk is left to ObscuredFilePrefs, which Awake
            // sets up with AutoSave.
            ObscuredFilePrefs.Set(type.Name, dictionary.ToJson());
        }

        public void Save<T>()
        {
            Save(typeof(T));
        }

        /// <summary>
        /// Deletes each type's stored entry; values already loaded into the services are not
        /// changed.
        /// </summary>
        public void ResetData()
        {
            foreach (var type in _savedTypes.Keys)
            {
                ObscuredFilePrefs.DeleteKey(type.Name);
            }
        }

        /// <summary>
        /// Saves when the app is paused; resuming does nothing.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if(!pauseStatus)
                return;
            
            SaveAll();
        }

        /// <summary>
        /// Saves whenever focus is lost, so a pause that also loses focus may save twice.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if(hasFocus)
                return;
            
            SaveAll();
        }
    }
}
