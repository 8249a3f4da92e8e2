/*
 * Prism container extensions that register the identity services as singletons unless mock mode is
 * on in settings. The identity-service class is registered under both the module's interface and
 * the common one, so it can be resolved through either. The login manager and country service are
 * registered the same way. The two non-empty methods register the same four mappings.
 */
using Dalberex.Common.Settings;
using Dalberex.Modules.Identity.Managers;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Ioc;

namespace Dalberex.Modules.Identity.Extensions
{
    public static class ContainerRegistryExtensions
    {
        public static void RegisterIdentityServices(this IContainerRegistry containerRegistry)
        {
            // With Settings.Identity.EnableMock true, none of the four registrations below happen.
            if (!Settings.Identity.EnableMock)
            {
                containerRegistry.RegisterSingleton<IIdentityService, IdentityService>();
                containerRegistry.RegisterSingleton<Common.Services.Identity.IIdentityService, IdentityService>();
                containerRegistry.RegisterSingleton<ILoginManager, LoginManager>();
                containerRegistry.RegisterSingleton<ICountryService, CountryService>();
            }
        }

        public static void RegisterNonBackgroundIdentityServices(this IContainerRegistry containerRegistry)
        {
            if (!Settings.Identity.EnableMock)
            {
                containerRegistry.RegisterSingleton<IIdentityService, IdentityService>();
                containerRegistry.RegisterSingleton<Common.Services.Identity.IIdentityService, IdentityService>();
                containerRegistry.RegisterSingleton<ILoginManager, LoginManager>();
                containerRegistry.RegisterSingleton<ICountryService, CountryService>();
            }
        }

        /// <summary>
        /// The body is empty, so calling this adds no registrations.
        /// </summary>
        public static void RegisterBackgroundIdentityServices(this IContainerRegistry _)
        {
        }
    }
}
