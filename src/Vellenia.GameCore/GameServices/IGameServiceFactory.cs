using Microsoft.Extensions.DependencyInjection;

namespace Vellenia.GameCore.GameServices
{
    /// <summary>
    /// Creates the game services object of a platform and registers its services. Mark the implementation with <see cref="GameServicePlatformAttribute"/>.
    /// </summary>
    public interface IGameServiceFactory
    {
        void CreateGameObject();

        /// <summary>
        /// Gets the shared service collection; the implementation adds its platform's services to
        /// it.
        /// </summary>
        void RegisterServices(IServiceCollection services);
    }
}
