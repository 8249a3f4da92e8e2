/*
 * Registers the common services with a Prism container, mapping each interface to the
 * implementation resolved for it; all are singletons, shared by every resolve from the same
 * container, except the pop-up service.
 */
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Managers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Utilities;
using Prism.Ioc;

namespace Dalberex.Common.Extensions
{
    public static class ContainerRegistryExtensions
    {
        public static void RegisterNonBackgroundCommonServices(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IUserSettingsManager, UserSettingsManager>();
            containerRegistry.RegisterSingleton<IConfigurationsManager, ConfigurationsManager>();
            containerRegistry.RegisterSingleton<ILookups, Lookups>();
            // Callers asking for ILocationService get the GoogleLocationServices implementation.
            containerRegistry.RegisterSingleton<ILocationService, GoogleLocationServices>();
            containerRegistry.RegisterSingleton<IGeocoder, Geocoder>();
            containerRegistry.RegisterSingleton<ITimeService, TimeService>();
            containerRegistry.RegisterSingleton<ICreditCardService, CreditCardService>();
            containerRegistry.RegisterSingleton<IBlobService, BlobService>();
            containerRegistry.RegisterSingleton<ICameraService, CameraHandler>();
            // Register rather than RegisterSingleton, so each resolve builds a new PopUpService
            // and instances are not shared between consumers.
            containerRegistry.Register<IPopUpService, PopUpService>();
        }
    }
}
