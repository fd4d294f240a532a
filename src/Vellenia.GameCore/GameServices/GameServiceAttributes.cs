/*
 * Marks a class with the runtime platforms it serves. AllowMultiple lets one class carry several
 * platforms.
 */
using System;
using UnityEngine;

namespace Vellenia.GameCore.GameServices
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class GameServicePlatformAttribute : Attribute
    {
        public RuntimePlatform RuntimePlatform { get; }

        public GameServicePlatformAttribute(RuntimePlatform runtimePlatform)
        {
            this.RuntimePlatform = runtimePlatform;
        }
    }
}
