using Microsoft.Extensions.DependencyInjection;

namespace Vellenia.GameCore.AdServices
{
    /// <summary>
    /// Creates the ad manager of a platform and registers its services. Mark the implementation with <see cref="AdServicePlatformAttribute"/>.
    /// </summary>
    public interface IAdServiceFactory
    {
        /// <summary>
        /// GameContext calls this before RegisterServices, during its Init.
        /// </summary>
        void CreateAdManager();

        void RegisterServices(IServiceCollection services);
    }
}
