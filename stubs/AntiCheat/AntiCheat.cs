// Stand-in for Code Stage's Anti-Cheat Toolkit (Unity asset): ObscuredFloat keeps its float XOR-ed with a key;
// ObscuredFilePrefs keeps values in a JSON file under Application.persistentDataPath with an integrity hash and
// the id of the device that wrote it; with AutoSave on it writes the file whenever its data changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat
    {
        private int _key;
        private int _hiddenValue;

        public ObscuredFloat(float value)
        {
            _key = Random.Shared.Next();
            _hiddenValue = BitConverter.SingleToInt32Bits(value) ^ _key;
        }

        public static implicit operator ObscuredFloat(float value) => new(value);

        public static implicit operator float(ObscuredFloat value) =>
            BitConverter.Int32BitsToSingle(value._hiddenValue ^ value._key);

        public override string ToString() => ((float)this).ToString();
    }
}

namespace CodeStage.AntiCheat.Storage
{
    public enum ObscuredFileLocation
    {
        PersistentData,
    }

    public enum DeviceLockLevel
    {
        None,
        Strict,
    }

    public enum DeviceLockTamperingSensitivity
    {
        Normal,
    }

    public class DeviceLockSettings
    {
        public DeviceLockSettings(DeviceLockLevel level = DeviceLockLevel.None,
            DeviceLockTamperingSensitivity sensitivity = DeviceLockTamperingSensitivity.Normal)
        {
            Level = level;
        }

        public DeviceLockLevel Level { get; }
    }

    public class ObscuredFileSettings
    {
        public bool AutoSave { get; set; }
        public ObscuredFileLocation LocationKind { get; set; }
        public bool ValidateDataIntegrity { get; set; }
        public DeviceLockSettings DeviceLockSettings { get; set; } = new();
    }

    public static class DeviceIdHolder
    {
        public static string DeviceId { get; private set; }

        public static void ForceLockToDeviceInit() => DeviceId ??= Environment.MachineName;
    }

    public static class ObscuredFilePrefs
    {
        private const string FileName = "ObscuredFilePrefs.json";

        private static ObscuredFileSettings _settings = new();
        private static Dictionary<string, string> _prefs = new();

        public static event Action NotGenuineDataDetected;
        public static event Action DataFromAnotherDeviceDetected;

        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        public static void Init(ObscuredFileSettings settings, bool loadPrefs)
        {
            _settings = settings;
            if (loadPrefs)
            {
                LoadPrefs();
            }
        }

        public static void LoadPrefs()
        {
            _prefs = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
            {
                return;
            }

            var file = JsonConvert.DeserializeObject<PrefsFile>(File.ReadAllText(FilePath));
            if (_settings.ValidateDataIntegrity && file.Hash != Hash(file.Data))
            {
                NotGenuineDataDetected?.Invoke();
            }

            if (_settings.DeviceLockSettings.Level != DeviceLockLevel.None && file.DeviceId != DeviceIdHolder.DeviceId)
            {
                DataFromAnotherDeviceDetected?.Invoke();
            }

            _prefs = file.Data ?? _prefs;
        }

        public static T Get<T>(string key, T defaultValue) =>
            _prefs.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;

        public static void Set<T>(string key, T value)
        {
            _prefs[key] = JsonConvert.SerializeObject(value);
            AutoSave();
        }

        public static void DeleteKey(string key)
        {
            _prefs.Remove(key);
            AutoSave();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var file = new PrefsFile { DeviceId = DeviceIdHolder.DeviceId, Hash = Hash(_prefs), Data = _prefs };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(file));
        }

        private static void AutoSave()
        {
            if (_settings.AutoSave)
            {
                Save();
            }
        }

        private static string Hash(Dictionary<string, string> data) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data))));

        private class PrefsFile
        {
            public string DeviceId;
            public string Hash;
            public Dictionary<string, string> Data;
        }
    }
}
