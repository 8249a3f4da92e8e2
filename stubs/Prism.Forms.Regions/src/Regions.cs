// Stand-in for Prism.Forms.Regions (Prism 8): named regions in pages and navigation of views into them.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Regions.Navigation;
using Xamarin.Forms;
using INavigationAware = Prism.Regions.Navigation.INavigationAware;

namespace Prism.Regions.Navigation
{
    public interface INavigationContext
    {
        INavigationParameters Parameters { get; }

        Uri Uri { get; }
    }

    public class NavigationContext : INavigationContext
    {
        public NavigationContext(Uri uri, INavigationParameters parameters)
        {
            Uri = uri;
            // Only the parameters passed in are kept here. Unlike Prism's NavigationContext, this
            // stub does not add a query string in the target URI to Parameters.
            Parameters = parameters ?? new NavigationParameters();
        }

        public INavigationParameters Parameters { get; }

        public Uri Uri { get; }
    }

    public interface INavigationAware
    {
        bool IsNavigationTarget(INavigationContext navigationContext);

        void OnNavigatedFrom(INavigationContext navigationContext);

        void OnNavigatedTo(INavigationContext navigationContext);
    }

    public interface IRegionNavigationResult
    {
        bool? Result { get; }

        Exception Error { get; }

        INavigationContext Context { get; }
    }

    public class RegionNavigationResult : IRegionNavigationResult
    {
        public RegionNavigationResult(INavigationContext context, bool? result, Exception error = null)
        {
            Context = context;
            Result = result;
            Error = error;
        }

        public bool? Result { get; }

        public Exception Error { get; }

        public INavigationContext Context { get; }
    }
}

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string target);

        void RequestNavigate(string regionName, string target, Action<IRegionNavigationResult> navigationCallback);

        void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters);

        void RequestNavigate(string regionName, string target, Action<IRegionNavigationResult> navigationCallback, INavigationParameters navigationParameters);

        IRegionManager RegisterViewWithRegion(string regionName, string targetName);
    }

    public class RegionException : Exception
    {
        public RegionException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class RegionManager : IRegionManager
    {
        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public void RequestNavigate(string regionName, string target) => RequestNavigate(regionName, target, null, null);

        public void RequestNavigate(string regionName, string target, Action<IRegionNavigationResult> navigationCallback) => RequestNavigate(regionName, target, navigationCallback, null);

        public void RequestNavigate(string regionName, string target, INavigationParameters navigationParameters) => RequestNavigate(regionName, target, null, navigationParameters);

        public void RequestNavigate(string regionName, string target, Action<IRegionNavigationResult> navigationCallback, INavigationParameters navigationParameters)
        {
            var context = new NavigationContext(new Uri(target, UriKind.RelativeOrAbsolute), navigationParameters);
            IRegionNavigationResult result;
            try
            {
                Region region = Region.Find(regionName) ?? throw new RegionException($"No region named {regionName} is in a live page.");
                region.Navigate(target, context, _container);
                result = new RegionNavigationResult(context, true);
            }
            catch (Exception exception)
            {
                result = new RegionNavigationResult(context, false, exception);
            }

            navigationCallback?.Invoke(result);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, string targetName)
        {
            Region.RegisterDefaultView(regionName, targetName);
            if (Region.Find(regionName) is Region region && !region.HasViews)
            {
                region.Navigate(targetName, new NavigationContext(new Uri(targetName, UriKind.RelativeOrAbsolute), null), _container);
            }

            return this;
        }
    }

    internal sealed class Region
    {
        /// <summary>
        /// In this stub, regions sit in one process-wide list shared by every RegionManager, and a
        /// name resolves to the latest live host. In Prism, each IRegionManager holds its own
        /// region collection.
        /// </summary>
        private static readonly List<Region> _regions = new List<Region>();
        private static readonly Dictionary<string, string> _defaultViews = new Dictionary<string, string>();
        private static bool _listening;

        private readonly WeakReference<View> _host;
        private readonly List<(string Target, View View)> _views = new List<(string, View)>();
        private View _activeView;

        private Region(string name, View host)
        {
            Name = name;
            _host = new WeakReference<View>(host);
        }

        public string Name { get; }

        public bool HasViews => _views.Count > 0;

        public static void Register(string name, View host)
        {
            if (!_listening)
            {
                _listening = true;
                PageUtilities.PageDestroyed += OnPageDestroyed;
            }

            lock (_regions)
            {
                _regions.RemoveAll(r => !r._host.TryGetTarget(out View existing) || existing == host);
                _regions.Add(new Region(name, host));
            }

            string defaultView = null;
            lock (_defaultViews)
            {
                _defaultViews.TryGetValue(name, out defaultView);
            }

            if (defaultView != null && ContainerLocator.Container != null)
            {
                Find(name)?.Navigate(defaultView, new NavigationContext(new Uri(defaultView, UriKind.RelativeOrAbsolute), null), ContainerLocator.Container);
            }
        }

        public static void RegisterDefaultView(string name, string target)
        {
            lock (_defaultViews)
            {
                _defaultViews[name] = target;
            }
        }

        public static Region Find(string name)
        {
            lock (_regions)
            {
                return _regions.LastOrDefault(r => r.Name == name && r._host.TryGetTarget(out _));
            }
        }

        /// <summary>
        /// This stub keeps no navigation journal, so it offers no back navigation within a region,
        /// unlike Prism's IRegionNavigationService.
        /// </summary>
        public void Navigate(string target, INavigationContext context, IContainerProvider container)
        {
            if (!_host.TryGetTarget(out View host))
            {
                throw new RegionException($"The region {Name} is gone.");
            }

            View view = _views.Where(v => v.Target == target).Select(v => v.View).FirstOrDefault(v => IsNavigationTarget(v, context));
            if (view == null)
            {
                view = container.Resolve(typeof(object), target) as View ?? throw new RegionException($"{target} is not a View.");
                if (view.GetValue(ViewModelLocator.AutowireViewModelProperty) == null)
                {
                    ViewModelLocator.SetAutowireViewModel(view, true);
                }

                _views.Add((target, view));
            }

            if (_activeView != null && _activeView != view)
            {
                PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(_activeView, a => a.OnNavigatedFrom(context));
            }

            _activeView = view;
            // This stub handles only ContentView and Layout<View> hosts, and it sets their content
            // directly. Prism goes through region adapters, which also cover other hosts such as
            // ScrollView.
            switch (host)
            {
                case ContentView contentView:
                    contentView.Content = view;
                    break;
                case Layout<View> layout:
                    layout.Children.Clear();
                    layout.Children.Add(view);
                    break;
                default:
                    throw new RegionException($"A region cannot be hosted by {host.GetType().Name}.");
            }

            PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(view, a => a.OnNavigatedTo(context));
        }

        private static bool IsNavigationTarget(View view, INavigationContext context)
        {
            bool isTarget = true;
            PageUtilities.InvokeViewAndViewModelAction<INavigationAware>(view, a => isTarget &= a.IsNavigationTarget(context));
            return isTarget;
        }

        private static void OnPageDestroyed(Page page)
        {
            List<Region> destroyed;
            lock (_regions)
            {
                destroyed = _regions.Where(r => !r._host.TryGetTarget(out View host) || IsInside(host, page)).ToList();
                _regions.RemoveAll(destroyed.Contains);
            }

            foreach (View view in destroyed.SelectMany(r => r._views.Select(v => v.View)))
            {
                PageUtilities.InvokeViewAndViewModelAction<IDestructible>(view, d => d.Destroy());
                view.BindingContext = null;
            }
        }

        private static bool IsInside(Element element, Page page)
        {
            while (element != null)
            {
                if (element == page)
                {
                    return true;
                }

                element = element.Parent;
            }

            return false;
        }
    }
}

namespace Prism.Regions.Xaml
{
    public static class RegionManager
    {
        public static readonly BindableProperty RegionNameProperty =
            BindableProperty.CreateAttached("RegionName", typeof(string), typeof(RegionManager), null, propertyChanged: OnRegionNameChanged);

        public static string GetRegionName(BindableObject bindable) => (string)bindable.GetValue(RegionNameProperty);

        public static void SetRegionName(BindableObject bindable, string value) => bindable.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is string name && bindable is View view)
            {
                Region.Register(name, view);
            }
        }
    }
}

namespace Prism.Ioc
{
    public static class RegionNavigationRegistrationExtensions
    {
        public static IContainerRegistry RegisterForRegionNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
            where TView : View
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            return containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        public static IContainerRegistry RegisterRegionServices(this IContainerRegistry containerRegistry)
        {
            // This stub registers only IRegionManager. Prism's RegisterRegionServices also
            // registers the region adapters, the region navigation service and the other region
            // types.
            return containerRegistry.RegisterSingleton(typeof(Prism.Regions.IRegionManager), typeof(Prism.Regions.RegionManager));
        }
    }
}
