using System;

namespace Vellenia.GameCore.DI.Attributes
{
    /// <summary>
    /// Marks a field to be filled from <see cref="GameContext"/> services
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }
}
