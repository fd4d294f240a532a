using Microsoft.Extensions.DependencyInjection;

namespace Vellenia.GameCore.DI
{
    /// <summary>
    /// Service collection the <see cref="GameContext"/> registers its services into
    /// </summary>
    public class UnityServiceCollection : ServiceCollection
    {
    }
}
