// Stand-in for Prism.Plugin.Popups 8: navigation that opens registered popup pages through the popup stack.
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IPopupNavigation popupNavigation, IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
            : base(container, applicationProvider, pageBehaviorFactory)
        {
            PopupNavigation = popupNavigation;
        }

        protected IPopupNavigation PopupNavigation { get; }

        protected override Page GetCurrentPage() => Page ?? (Page)PopupNavigation.PopupStack.LastOrDefault() ?? base.GetCurrentPage();

        protected override Task DoPush(Page currentPage, Page page, bool? useModalNavigation, bool animated)
        {
            if (page is PopupPage popupPage)
            {
                return PopupNavigation.PushAsync(popupPage, animated);
            }

            if (currentPage is PopupPage)
            {
                currentPage = PageUtilities.GetCurrentPage(ApplicationProvider.MainPage);
            }

            return base.DoPush(currentPage, page, useModalNavigation, animated);
        }

        protected override Task ProcessNavigation(Page currentPage, System.Collections.Generic.Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (currentPage is PopupPage && segments.Count > 0 && segments.Peek() == "..")
            {
                currentPage = PageUtilities.GetCurrentPage(ApplicationProvider.MainPage);
            }

            return base.ProcessNavigation(currentPage, segments, parameters, useModalNavigation, animated);
        }

        protected override async Task GoBackInternal(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (!(PopupNavigation.PopupStack.LastOrDefault() is PopupPage popupPage))
            {
                await base.GoBackInternal(parameters, useModalNavigation, animated);
                return;
            }

            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters, NavigationMode.Back);
            if (!await PageUtilities.CanNavigateAsync(popupPage, segmentParameters))
            {
                throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, popupPage);
            }

            await PopupNavigation.RemovePageAsync(popupPage, animated);
            PopupHooks.AfterPopupRemoved(popupPage, segmentParameters, ApplicationProvider);
        }

        protected override async Task OnMainPageReplacingAsync(Page oldMainPage, bool animated)
        {
            foreach (PopupPage popupPage in PopupNavigation.PopupStack.Reverse().ToList())
            {
                await PopupNavigation.RemovePageAsync(popupPage, false);
                PageUtilities.DestroyPage(popupPage);
            }

            await base.OnMainPageReplacingAsync(oldMainPage, animated);
        }
    }

    internal static class PopupHooks
    {
        private static bool _isListening;

        public static void Listen(IPopupNavigation popupNavigation)
        {
            if (_isListening)
            {
                return;
            }

            _isListening = true;
            popupNavigation.Popped += OnPopped;
        }

        public static void AfterPopupRemoved(PopupPage popupPage, INavigationParameters parameters, IApplicationProvider applicationProvider)
        {
            Page previousPage = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault()
                ?? PageUtilities.GetCurrentPage(applicationProvider?.MainPage ?? Application.Current?.MainPage);
            PageUtilities.OnNavigatedFrom(popupPage, parameters);
            PageUtilities.OnNavigatedTo(previousPage, parameters);
            PageUtilities.DestroyPage(popupPage);
        }

        private static void OnPopped(object sender, PopupNavigationEventArgs e)
        {
            if (PageNavigationService.NavigationSource == PageNavigationSource.Device && e.Page.BindingContext != null)
            {
                PageUtilities.OnNavigatedFrom(e.Page, UriParsingHelper.GetSegmentParameters(null, null, NavigationMode.Back));
                PageUtilities.DestroyPage(e.Page);
            }
        }
    }

    public static class PopupNavigationServiceExtensions
    {
        public static IContainerRegistry RegisterPopupNavigationService<TService>(this IContainerRegistry containerRegistry)
            where TService : PopupPageNavigationService
        {
            PopupHooks.Listen(PopupNavigation.Instance);
            containerRegistry.RegisterInstance(typeof(IPopupNavigation), PopupNavigation.Instance);
            containerRegistry.Register(typeof(INavigationService), typeof(TService));
            return containerRegistry.Register(typeof(INavigationService), typeof(TService), PrismApplicationBase.NavigationServiceName);
        }

        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.RegisterPopupNavigationService<PopupPageNavigationService>();
        }
    }
}
