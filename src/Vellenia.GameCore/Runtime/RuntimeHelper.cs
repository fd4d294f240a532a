/*
 * Classifies the running platform as a device type that other code can query.
 */
using Vellenia.GameCore.Config;
using UnityEngine;

namespace Vellenia.GameCore.Runtime
{
    public static class RuntimeHelper
    {
        /// <summary>
        /// Keeps the enum's default value until Init is called.
        /// </summary>
        public static RuntimeDevice RuntimeDevice { get; private set; }

        public static void Init(GameConfig gameConfig)
        {
            // Android and iPhone map to Smartphone. Every other platform, including the Editor,
            // maps to Computer.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    RuntimeDevice = RuntimeDevice.Smartphone;
                    break;
                default:
                    RuntimeDevice = RuntimeDevice.Computer;
                    break;
            }
        }
        
        public static bool IsRuntimeDevice(RuntimeDevice device)
        {
            // Exact match only, so each call tests one device type.
            return RuntimeDevice == device;
        }
    }
}
