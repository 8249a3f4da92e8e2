/*
 * Registers the core services with a Prism container, mapping each interface to a singleton so
 * every resolve from one container gets the same instance. The non-background method runs the
 * background registrations first, so its set contains the whole background set and adds three
 * more.
 */
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Prism.Ioc;

namespace Core.FE.XAM.Extensions
{
    public static class CoreContainerRegistryExtensions
    {
        public static void RegisterNonBackgroundCoreServices(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterBackgroundCoreServices();
            containerRegistry.RegisterSingleton(typeof(IExceptionHandler), typeof(ExceptionHandler));
            containerRegistry.RegisterSingleton(typeof(IMediaHelper), typeof(MediaHelper));
            containerRegistry.RegisterSingleton(typeof(IPermissionHandler), typeof(PermissionHandler));
        }

        public static void RegisterBackgroundCoreServices(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton(typeof(IStorageManager), typeof(StorageManager));
            containerRegistry.RegisterSingleton(typeof(ISessionManager), typeof(SessionManager));
            containerRegistry.RegisterSingleton(typeof(ICultureManager), typeof(CultureManager));
            containerRegistry.RegisterSingleton(typeof(IDataService), typeof(DataService));
            // Registered by concrete type and as the already existing StateManager.Instance, so
            // the container returns that object instead of building one.
            containerRegistry.RegisterInstance(typeof(StateManager), StateManager.Instance);
        }
    }
}
