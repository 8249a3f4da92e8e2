// Stand-in for Prism.Forms (Prism 8): navigation contracts, parameters and results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Events;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New,
        Forward,
        Refresh
    }

    public interface INavigationParameters : IParameters
    {
    }

    public class NavigationParameters : ParametersBase, INavigationParameters
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query) : base(query)
        {
        }

        internal NavigationMode? Mode { get; set; }
    }

    public static class INavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
        {
            return (parameters as NavigationParameters)?.Mode ?? throw new ArgumentNullException(nameof(parameters), "The navigation mode is not available for these parameters.");
        }
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public class NavigationException : Exception
    {
        public const string CannotPopApplicationMainPage = "Cannot Pop Application MainPage";
        public const string CannotGoBackFromRoot = "Cannot GoBack from NavigationPage Root.";
        public const string IConfirmNavigationReturnedFalse = "IConfirmNavigation returned false";
        public const string NoPageIsRegistered = "No Page has been registered with the provided key";
        public const string ErrorCreatingPage = "An error occurred while resolving the page. This is most likely the result of invalid XAML or other type initialization exception";

        public NavigationException(string message, Page page, Exception innerException = null) : base(message, innerException)
        {
            Page = page;
        }

        public Page Page { get; }
    }

    public interface INavigationError
    {
        Exception Exception { get; }

        INavigationParameters Parameters { get; }

        Uri NavigationUri { get; }
    }

    public sealed class NavigationError : INavigationError
    {
        public NavigationError(Exception exception, INavigationParameters parameters, Uri navigationUri)
        {
            Exception = exception;
            Parameters = parameters;
            NavigationUri = navigationUri;
        }

        public Exception Exception { get; }

        public INavigationParameters Parameters { get; }

        public Uri NavigationUri { get; }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface IConfirmNavigation
    {
        bool CanNavigate(INavigationParameters parameters);
    }

    public interface IConfirmNavigationAsync
    {
        Task<bool> CanNavigateAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(Uri uri);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }

    public interface IPlatformNavigationService
    {
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);

        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters, bool? useModalNavigation, bool animated = true)
        {
            return AsPlatform(navigationService).NavigateAsync(UriParsingHelper.Parse(name), parameters, useModalNavigation, animated);
        }

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, params (string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach ((string key, object value) in parameters)
            {
                navigationParameters.Add(key, value);
            }

            return navigationService.NavigateAsync(name, navigationParameters);
        }

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, INavigationParameters parameters, bool? useModalNavigation, bool animated = true)
        {
            return AsPlatform(navigationService).GoBackAsync(parameters, useModalNavigation, animated);
        }

        public static Task<INavigationResult> GoBackToRootAsync(this INavigationService navigationService, INavigationParameters parameters = null)
        {
            return AsPlatform(navigationService).GoBackToRootAsync(parameters);
        }

        public static Task<INavigationResult> GoBackToRouteAsync(this INavigationService navigationService, string routeName, INavigationParameters parameters = null)
        {
            return navigationService is PageNavigationService pageNavigationService
                ? pageNavigationService.GoBackToRouteAsync(routeName, parameters)
                : throw new NotSupportedException($"{navigationService.GetType().Name} cannot go back to a route.");
        }

        private static IPlatformNavigationService AsPlatform(INavigationService navigationService)
        {
            return navigationService as IPlatformNavigationService
                ?? throw new NotSupportedException($"{navigationService.GetType().Name} does not implement {nameof(IPlatformNavigationService)}.");
        }
    }

    public sealed class PageNavigationInfo
    {
        public string Name { get; set; }

        public Type Type { get; set; }
    }

    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, PageNavigationInfo> _registrations = new Dictionary<string, PageNavigationInfo>();

        public static void Register(string name, Type pageType)
        {
            lock (_registrations)
            {
                _registrations[name] = new PageNavigationInfo { Name = name, Type = pageType };
            }
        }

        public static Type GetPageType(string name)
        {
            lock (_registrations)
            {
                return _registrations.TryGetValue(name, out PageNavigationInfo info) ? info.Type : null;
            }
        }

        public static PageNavigationInfo GetPageNavigationInfo(Type pageType)
        {
            lock (_registrations)
            {
                return _registrations.Values.LastOrDefault(i => i.Type == pageType);
            }
        }
    }

    public static class UriParsingHelper
    {
        public static Uri Parse(string uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            return uri.StartsWith("/", StringComparison.Ordinal)
                ? new Uri("http://localhost" + uri, UriKind.Absolute)
                : new Uri(uri, UriKind.Relative);
        }

        public static Queue<string> GetUriSegments(Uri uri)
        {
            string path = uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString;
            // Prism unescapes each segment, but this stub keeps segments as written, so a name
            // like Main%20Page stays encoded.
            return new Queue<string>(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public static string GetSegmentName(string segment)
        {
            int query = segment.IndexOf('?');
            return query < 0 ? segment : segment.Substring(0, query);
        }

        public static NavigationParameters GetSegmentParameters(string segment, INavigationParameters parameters, NavigationMode mode)
        {
            int query = segment?.IndexOf('?') ?? -1;
            var result = new NavigationParameters(query < 0 ? null : segment.Substring(query)) { Mode = mode };
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> entry in parameters)
                {
                    result.Add(entry.Key, entry.Value);
                }
            }

            return result;
        }
    }
}

namespace Prism.Events
{
    public class NavigationErrorEvent : PubSubEvent<Prism.Navigation.INavigationError>
    {
    }
}

namespace Prism.Common
{
    public interface IApplicationProvider
    {
        Page MainPage { get; set; }
    }

    public class ApplicationProvider : IApplicationProvider
    {
        public Page MainPage
        {
            // With no current application this stub gives null, unlike Prism, whose getter throws
            // NullReferenceException.
            get => Application.Current?.MainPage;
            set => Application.Current.MainPage = value;
        }
    }

    public interface IPageAware
    {
        Page Page { get; set; }
    }
}
