using Core.FE.XAM.Bases;
using Core.FE.XAM.Logging;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Managers.Handlers;
using Core.FE.XAM.Managers.Static;
using Core.FE.XAM.Providers;
using Core.FE.XAM.Services;
using Dalberex.Common.Handlers.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Constants;
using Dalberex.Handlers;
using Dalberex.Managers;
using Dalberex.Common.Managers;
using Dalberex.Utilities;
using Prism;
using Prism.Plugin.Popups;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Prism.Modularity;
using Prism.AppModel;
using Prism.Common;
using Prism.Events;

using Xamarin.CommunityToolkit.Effects;

namespace Dalberex.Extensions
{
  /// <summary>
  /// Three pairs of registration sets. The base sets (RegisterBaseDalberexInfoServices and
  /// RegisterPrismServices) cover both the foreground and the background run. Each
  /// NonBackground/Background pair splits the same services between the two runs. A later
  /// registration of the same interface replaces the earlier one in the container, so calling a
  /// base set together with one of the split sets re-registers the same types without adding new
  /// ones.
  /// </summary>
  public static class ContainerRegistryExtensions
  {
    /// <summary>
    /// Registers the app-level services used by both foreground and background runs. It is the
    /// union of the NonBackground and Background Dalberex sets.
    /// </summary>
    public static void RegisterBaseDalberexInfoServices(this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IApplicationManager, ApplicationManager>();
      containerRegistry.RegisterSingleton<IAppCulture, AppCulture>();
      containerRegistry.RegisterSingleton<IConfigurationsManager, ConfigurationsManager>();
      // Transient registration, so every resolve creates a new MessagingHandler. The other three
      // services here are shared singletons.
      containerRegistry.Register<IMessagingHandler, MessagingHandler>();
    }

    /// <summary>
    /// Foreground only. Configuration loading is kept out of background runs.
    /// </summary>
    public static void RegisterNonBackgroundDalberexServices(this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IConfigurationsManager, ConfigurationsManager>();
    }

    /// <summary>
    /// Background run set. It has no IConfigurationsManager, so anything resolved in the background
    /// must not depend on it.
    /// </summary>
    public static void RegisterBackgroundDalberexServices(this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IApplicationManager, ApplicationManager>();
      containerRegistry.RegisterSingleton<IAppCulture, AppCulture>();
      containerRegistry.Register<IMessagingHandler, MessagingHandler>();
    }

    /// <summary>
    /// Full Prism service set for a normal run. It combines the NonBackground and Background Prism
    /// sets, with the real popup-aware navigation service instead of the empty one.
    /// </summary>
    public static void RegisterPrismServices( this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IApplicationProvider, NullSafeApplicationProvider>();
      containerRegistry.RegisterSingleton<IApplicationStore, ApplicationStore>();
      containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
      containerRegistry.RegisterSingleton<IKeyboardMapper, KeyboardMapper>();
      containerRegistry.RegisterSingleton<IPageDialogService, ExtendedPageDialogService>();
      containerRegistry.RegisterSingleton<IDialogService, DialogService>();
      containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
      containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
      containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
      containerRegistry.RegisterSingleton<IModuleInitializer, ModuleInitializer>();
      // Registers ExtendedNavigationService as the page navigation service, with popup support
      // from Prism.Plugin.Popups.
      containerRegistry.RegisterPopupNavigationService<ExtendedNavigationService>();
    }

    /// <summary>
    /// Foreground half of the Prism split. It holds the UI-bound services: dialogs, modules and
    /// real navigation.
    /// </summary>
    public static void RegisterNonBackgroundPrismServices( this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IApplicationStore, ApplicationStore>();
      containerRegistry.RegisterSingleton<IDialogService, DialogService>();
      containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
      containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
      containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
      containerRegistry.RegisterSingleton<IModuleInitializer, ModuleInitializer>();
      containerRegistry.RegisterPopupNavigationService<ExtendedNavigationService>();
    }

    /// <summary>
    /// Background half of the Prism split. Navigation is replaced with EmptyNavigationService
    /// because a background run has no pages to navigate.
    /// </summary>
    public static void RegisterBackgroundPrismServices(this IContainerRegistry containerRegistry)
    {
      containerRegistry.RegisterSingleton<IApplicationProvider, NullSafeApplicationProvider>();
      containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
      containerRegistry.RegisterSingleton<IKeyboardMapper, KeyboardMapper>();
      containerRegistry.RegisterSingleton<IPageDialogService, ExtendedPageDialogService>();
      // Scoped registration, so each scope gets its own INavigationService.
      containerRegistry.RegisterScoped<INavigationService, EmptyNavigationService>();
      // The name "PageNavigationService" is the key Prism uses to resolve the navigation service.
      // Registering under it makes Prism's own lookups get the empty implementation as well.
      containerRegistry.Register<INavigationService, EmptyNavigationService>("PageNavigationService");
    }
  }
}
