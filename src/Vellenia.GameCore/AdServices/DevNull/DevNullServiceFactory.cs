using Microsoft.Extensions.DependencyInjection;

namespace Vellenia.GameCore.AdServices.DevNull
{
    /// <summary>
    /// Ad service factory for platforms without ads: creates nothing and registers nothing
    /// </summary>
    public class DevNullServiceFactory : IAdServiceFactory
    {
        /// <summary>
        /// When this factory is used, GameContext also sets AdsAvailable to false.
        /// </summary>
        public void CreateAdManager()
        {
        }

        public void RegisterServices(IServiceCollection services)
        {
        }
    }
}
