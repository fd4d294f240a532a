using System;
using UnityEngine;

namespace Vellenia.GameCore.AdServices
{
    /// <summary>
    /// Repeatable, so one factory can claim several platforms.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AdServicePlatformAttribute : Attribute
    {
        public RuntimePlatform RuntimePlatform { get; }

        public AdServicePlatformAttribute(RuntimePlatform runtimePlatform)
        {
            this.RuntimePlatform = runtimePlatform;
        }
    }
}
