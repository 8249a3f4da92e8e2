// Stand-in for Prism.Forms (Prism 8): the application base, its start order and the navigation registrations.
using System;
using System.Linq;
using Prism.AppModel;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        public const string NavigationServiceName = "PageNavigationService";

        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;
        private IModuleCatalog _moduleCatalog;

        protected PrismApplicationBase() : this(null)
        {
        }

        /// <summary>
        /// Prism 8 also has a constructor that takes a flag for setting the Forms dependency
        /// resolver; this stub has only these two.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ModalPopped += OnModalPopped;
            InitializeInternal();
        }

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                IContainerProvider container = ContainerLocator.Container;
                // Views that are not pages get no navigation service override here, so they
                // receive the container's default one with no page attached. Prism's own factory
                // still gives them the navigation service of their enclosing page.
                return view is Page page
                    ? container.Resolve(type, (typeof(INavigationService), Prism.Navigation.Xaml.Navigation.GetNavigationService(page)))
                    : container.Resolve(type);
            });
        }

        protected virtual void Initialize()
        {
            ContainerLocator.SetContainerExtension(CreateContainerExtension);
            _containerExtension = ContainerLocator.Current;
            RegisterFallbackTypes(_containerExtension);
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            _moduleCatalog = Container.Resolve<IModuleCatalog>();
            ConfigureModuleCatalog(_moduleCatalog);
            NavigationService = Container.Resolve<INavigationService>(NavigationServiceName);
            InitializeModules();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            RegisterPrismTypes(containerRegistry);
        }

        private static void RegisterPrismTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
            containerRegistry.RegisterSingleton<IApplicationStore, ApplicationStore>();
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IKeyboardMapper, KeyboardMapper>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<IPageBehaviorFactory, PageBehaviorFactory>();
            containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
            containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
            containerRegistry.RegisterSingleton<IModuleInitializer, ModuleInitializer>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.Register<INavigationService, PageNavigationService>(NavigationServiceName);
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void InitializeModules()
        {
            if (_moduleCatalog.Modules.Any())
            {
                Container.Resolve<IModuleManager>().Run();
            }
        }

        protected abstract void OnInitialized();

        protected override void OnResume()
        {
            InvokeOnCurrentPage(aware => aware.OnResume());
        }

        protected override void OnSleep()
        {
            InvokeOnCurrentPage(aware => aware.OnSleep());
        }

        private void InvokeOnCurrentPage(Action<IApplicationLifecycleAware> action)
        {
            Page page = PageUtilities.GetCurrentPage(MainPage);
            if (page != null)
            {
                PageUtilities.InvokeViewAndViewModelAction(page, action);
            }
        }

        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            if (PageNavigationService.NavigationSource != PageNavigationSource.Device)
            {
                return;
            }

            NavigationParameters parameters = UriParsingHelper.GetSegmentParameters(null, null, NavigationMode.Back);
            PageUtilities.OnNavigatedFrom(PageUtilities.GetLeaf(e.Modal), parameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetActiveRoot(PageUtilities.GetCurrentPage(MainPage)), parameters);
            PageUtilities.DestroyPage(e.Modal);
        }

        private void InitializeInternal()
        {
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        private void RegisterFallbackTypes(IContainerExtension containerExtension)
        {
            RegisterPrismTypes(new FallbackRegistry(containerExtension));
        }

        private sealed class FallbackRegistry : IContainerRegistry
        {
            private readonly IContainerRegistry _inner;

            public FallbackRegistry(IContainerRegistry inner)
            {
                _inner = inner;
            }

            public IContainerRegistry RegisterInstance(Type type, object instance) => IsRegistered(type) ? this : _inner.RegisterInstance(type, instance);

            public IContainerRegistry RegisterInstance(Type type, object instance, string name) => IsRegistered(type, name) ? this : _inner.RegisterInstance(type, instance, name);

            public IContainerRegistry RegisterSingleton(Type from, Type to) => IsRegistered(from) ? this : _inner.RegisterSingleton(from, to);

            public IContainerRegistry RegisterSingleton(Type from, Type to, string name) => IsRegistered(from, name) ? this : _inner.RegisterSingleton(from, to, name);

            public IContainerRegistry Register(Type from, Type to) => IsRegistered(from) ? this : _inner.Register(from, to);

            public IContainerRegistry Register(Type from, Type to, string name) => IsRegistered(from, name) ? this : _inner.Register(from, to, name);

            public IContainerRegistry RegisterScoped(Type from, Type to) => IsRegistered(from) ? this : _inner.RegisterScoped(from, to);

            public bool IsRegistered(Type type) => _inner.IsRegistered(type);

            public bool IsRegistered(Type type, string name) => _inner.IsRegistered(type, name);
        }
    }
}

namespace Prism.Ioc
{
    public static class IContainerRegistryNavigationExtensions
    {
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            return containerRegistry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);
        }

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return containerRegistry.RegisterForNavigation(typeof(TView), name ?? typeof(TView).Name);
        }

        public static IContainerRegistry RegisterForNavigation(this IContainerRegistry containerRegistry, Type viewType, string name)
        {
            PageNavigationRegistry.Register(name, viewType);
            return containerRegistry.Register(typeof(object), viewType, name);
        }

        public static IContainerRegistry RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }
    }
}
