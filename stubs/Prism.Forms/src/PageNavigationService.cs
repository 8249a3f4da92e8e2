// Stand-in for Prism.Forms (Prism 8): the page navigation service (named pages, absolute and relative paths, hooks).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public enum PageNavigationSource
    {
        NavigationService,
        Device
    }

    public class PageNavigationService : INavigationService, IPlatformNavigationService, IPageAware
    {
        public const string SelectedTabKey = "selectedTab";
        public const string UseModalNavigationKey = "useModalNavigation";

        private static int _serviceOperations;

        public PageNavigationService(IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
        {
            Container = container;
            ApplicationProvider = applicationProvider;
            PageBehaviorFactory = pageBehaviorFactory;
        }

        public static PageNavigationSource NavigationSource => Volatile.Read(ref _serviceOperations) > 0 ? PageNavigationSource.NavigationService : PageNavigationSource.Device;

        public Page Page { get; set; }

        protected IContainerProvider Container { get; }

        protected IApplicationProvider ApplicationProvider { get; }

        protected IPageBehaviorFactory PageBehaviorFactory { get; }

        public virtual Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public virtual Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Run(null, parameters, () => GoBackInternal(parameters, null, true));

        Task<INavigationResult> IPlatformNavigationService.GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            return Run(null, parameters, () => GoBackInternal(parameters, useModalNavigation, animated));
        }

        public virtual Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters)
        {
            return Run(null, parameters, () => GoBackToRootInternal(parameters));
        }

        public virtual Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        public virtual Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(UriParsingHelper.Parse(name), parameters);

        public virtual Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null);

        public virtual Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            return Run(uri, parameters, () => NavigateInternal(uri, parameters, null, true));
        }

        Task<INavigationResult> IPlatformNavigationService.NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            return Run(uri, parameters, () => NavigateInternal(uri, parameters, useModalNavigation, animated));
        }

        public virtual Task<INavigationResult> SelectTabAsync(string name, INavigationParameters parameters)
        {
            return Run(null, parameters, () => SelectTabInternal(GetCurrentPage(), name, parameters));
        }

        protected virtual Task SelectTabInternal(Page page, string name, INavigationParameters parameters)
        {
            Type tabType = PageNavigationRegistry.GetPageType(UriParsingHelper.GetSegmentName(name))
                ?? throw new NavigationException(NavigationException.NoPageIsRegistered, page);
            Element element = page;
            while (element != null && !(element is TabbedPage))
            {
                element = element.Parent;
            }

            if (!(element is TabbedPage tabbedPage))
            {
                throw new NavigationException("No TabbedPage was found for the selected tab.", page);
            }

            Page target = tabbedPage.Children.FirstOrDefault(c => c.GetType() == tabType || c is NavigationPage n && n.RootPage?.GetType() == tabType)
                ?? throw new NavigationException($"No tab of type {tabType.Name} is in the TabbedPage.", page);
            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(name, parameters, NavigationMode.Refresh);
            Page current = tabbedPage.CurrentPage;
            if (current != target)
            {
                PageUtilities.OnNavigatedFrom(current, segmentParameters);
                tabbedPage.CurrentPage = target;
                PageUtilities.OnNavigatedTo(target, segmentParameters);
            }

            return Task.CompletedTask;
        }

        protected virtual Page GetCurrentPage() => Page ?? PageUtilities.GetCurrentPage(ApplicationProvider.MainPage);

        protected virtual async Task NavigateInternal(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Queue<string> segments = UriParsingHelper.GetUriSegments(uri);
            if (uri.IsAbsoluteUri)
            {
                await ProcessNavigationForAbsoluteUri(segments, parameters, useModalNavigation, animated);
            }
            else
            {
                await ProcessNavigation(GetCurrentPage(), segments, parameters, useModalNavigation, animated);
            }
        }

        protected virtual async Task ProcessNavigationForAbsoluteUri(Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            string segment = segments.Dequeue();
            Page nextPage = CreatePageFromSegment(segment);
            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, false);
            Page oldMainPage = ApplicationProvider.MainPage;
            List<Page> oldModalStack = oldMainPage?.Navigation.ModalStack.ToList() ?? new List<Page>();
            Page fromPage = PageUtilities.GetCurrentPage(oldMainPage);
            await DoNavigateAction(fromPage, segment, nextPage, parameters, async () =>
            {
                await OnMainPageReplacingAsync(oldMainPage, animated);
                ApplicationProvider.MainPage = nextPage;
            });
            if (oldMainPage != null && oldMainPage != nextPage)
            {
                PageUtilities.DestroyWithModalStack(oldMainPage, oldModalStack);
            }
        }

        protected virtual async Task OnMainPageReplacingAsync(Page oldMainPage, bool animated)
        {
            while (oldMainPage?.Navigation.ModalStack.Count > 0)
            {
                await oldMainPage.Navigation.PopModalAsync(false);
            }
        }

        protected virtual async Task ProcessNavigation(Page currentPage, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            if (segments.Count == 0)
            {
                return;
            }

            string segment = segments.Dequeue();
            if (segment == "..")
            {
                int removeCount = 1;
                while (segments.Count > 0 && segments.Peek() == "..")
                {
                    segments.Dequeue();
                    removeCount++;
                }

                await ProcessNavigationForRemovePageSegments(currentPage, removeCount, segments, parameters, useModalNavigation, animated);
                return;
            }

            Page nextPage = CreatePageFromSegment(segment);
            bool? segmentModal = GetSegmentModal(segment) ?? useModalNavigation;
            // When the current page is a FlyoutPage, this stub hands the new page to DoPush like
            // any other page. Prism instead places the new page in the FlyoutPage's Detail.
            if (currentPage is NavigationPage navigationPage && segmentModal != true)
            {
                Page fromPage = navigationPage.CurrentPage;
                bool isAttached = navigationPage.Parent != null;
                await DoNavigateAction(fromPage, segment, nextPage, parameters, () => navigationPage.PushAsync(nextPage, animated && isAttached));
            }
            else if (nextPage is NavigationPage && segments.Count > 0)
            {
                await ProcessNavigation(nextPage, segments, parameters, null, false);
                await DoNavigateAction(currentPage, segment, nextPage, parameters, () => DoPush(currentPage, nextPage, true, animated));
                return;
            }
            else
            {
                await DoNavigateAction(currentPage, segment, nextPage, parameters, () => DoPush(currentPage, nextPage, segmentModal, animated));
            }

            await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
        }

        protected virtual async Task ProcessNavigationForRemovePageSegments(Page currentPage, int removeCount, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            NavigationPage navigationPage = GetNavigationHost(currentPage, out Page hostPage);
            IReadOnlyList<Page> stack = navigationPage?.Navigation.NavigationStack;
            if (stack == null || stack.Count <= removeCount || stack.Last() != hostPage)
            {
                throw new NavigationException(NavigationException.CannotGoBackFromRoot, currentPage);
            }

            List<Page> removed = stack.Skip(stack.Count - removeCount).ToList();
            if (segments.Count == 0)
            {
                NavigationParameters backParameters = UriParsingHelper.GetSegmentParameters(null, parameters, NavigationMode.Back);
                if (!await PageUtilities.CanNavigateAsync(currentPage, backParameters))
                {
                    throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, currentPage);
                }

                foreach (Page page in removed.Take(removed.Count - 1))
                {
                    navigationPage.Navigation.RemovePage(page);
                }

                await navigationPage.PopAsync(animated);
                PageUtilities.OnNavigatedFrom(currentPage, backParameters);
                PageUtilities.OnNavigatedTo(navigationPage.CurrentPage, backParameters);
            }
            else
            {
                string segment = segments.Dequeue();
                Page nextPage = CreatePageFromSegment(segment);
                await DoNavigateAction(currentPage, segment, nextPage, parameters, () => navigationPage.PushAsync(nextPage, animated));
                foreach (Page page in removed)
                {
                    navigationPage.Navigation.RemovePage(page);
                }

                await ProcessNavigation(nextPage, segments, parameters, useModalNavigation, animated);
            }

            foreach (Page page in removed)
            {
                PageUtilities.DestroyPage(page);
            }
        }

        protected virtual async Task DoNavigateAction(Page fromPage, string toSegment, Page toPage, INavigationParameters parameters, Func<Task> navigationAction)
        {
            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(toSegment, parameters, NavigationMode.New);
            if (!await PageUtilities.CanNavigateAsync(fromPage, segmentParameters))
            {
                throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, toPage);
            }

            await PageUtilities.OnInitializedAsync(toPage, segmentParameters);
            await navigationAction();
            PageUtilities.OnNavigatedFrom(fromPage, segmentParameters);
            PageUtilities.OnNavigatedTo(toPage, segmentParameters);
        }

        protected virtual Task DoPush(Page currentPage, Page page, bool? useModalNavigation, bool animated)
        {
            if (currentPage == null)
            {
                ApplicationProvider.MainPage = page;
                return Task.CompletedTask;
            }

            NavigationPage navigationPage = GetNavigationHost(currentPage, out _);
            return useModalNavigation == true || navigationPage == null
                ? ApplicationProvider.MainPage.Navigation.PushModalAsync(page, animated)
                : navigationPage.PushAsync(page, animated);
        }

        protected virtual async Task GoBackInternal(INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            Page page = GetCurrentPage();
            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters, NavigationMode.Back);
            if (!await PageUtilities.CanNavigateAsync(page, segmentParameters))
            {
                throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, page);
            }

            NavigationPage navigationPage = GetNavigationHost(page, out Page hostPage);
            Page poppedPage;
            Page previousPage;
            if (useModalNavigation != true && navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                poppedPage = await navigationPage.PopAsync(animated);
                previousPage = navigationPage.CurrentPage;
            }
            else
            {
                Page modal = navigationPage != null && navigationPage.Navigation.NavigationStack.Count <= 1 ? navigationPage : hostPage;
                INavigation applicationNavigation = ApplicationProvider.MainPage?.Navigation;
                if (applicationNavigation == null || applicationNavigation.ModalStack.LastOrDefault() != modal)
                {
                    throw new NavigationException(NavigationException.CannotPopApplicationMainPage, page);
                }

                poppedPage = await applicationNavigation.PopModalAsync(animated);
                previousPage = PageUtilities.GetCurrentPage(ApplicationProvider.MainPage);
            }

            PageUtilities.OnNavigatedFrom(page, segmentParameters);
            PageUtilities.OnNavigatedTo(PageUtilities.GetActiveRoot(previousPage), segmentParameters);
            PageUtilities.DestroyPage(poppedPage);
        }

        protected virtual async Task GoBackToRootInternal(INavigationParameters parameters)
        {
            Page page = GetCurrentPage();
            NavigationPage navigationPage = GetNavigationHost(page, out _)
                ?? throw new NavigationException(NavigationException.CannotGoBackFromRoot, page);
            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters, NavigationMode.Back);
            if (!await PageUtilities.CanNavigateAsync(page, segmentParameters))
            {
                throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, page);
            }

            List<Page> removed = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
            await navigationPage.PopToRootAsync();
            foreach (Page removedPage in removed)
            {
                PageUtilities.OnNavigatedFrom(removedPage, segmentParameters);
                PageUtilities.DestroyPage(removedPage);
            }

            PageUtilities.OnNavigatedTo(navigationPage.RootPage, segmentParameters);
        }

        public virtual Task<INavigationResult> GoBackToRouteAsync(string routeName, INavigationParameters parameters)
        {
            return Run(null, parameters, () => GoBackToRouteInternal(routeName, parameters));
        }

        protected virtual async Task GoBackToRouteInternal(string routeName, INavigationParameters parameters)
        {
            Page page = GetCurrentPage();
            NavigationPage navigationPage = GetNavigationHost(page, out _)
                ?? throw new NavigationException(NavigationException.CannotGoBackFromRoot, page);
            Type target = PageNavigationRegistry.GetPageType(routeName);
            List<Page> stack = navigationPage.Navigation.NavigationStack.ToList();
            int index = stack.FindLastIndex(p => p.GetType() == target);
            if (target == null || index < 0)
            {
                throw new NavigationException($"{NavigationException.NoPageIsRegistered}: {routeName}", page);
            }

            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(null, parameters, NavigationMode.Back);
            if (!await PageUtilities.CanNavigateAsync(page, segmentParameters))
            {
                throw new NavigationException(NavigationException.IConfirmNavigationReturnedFalse, page);
            }

            List<Page> removed = stack.Skip(index + 1).Reverse().ToList();
            foreach (Page removedPage in removed.Skip(1))
            {
                navigationPage.Navigation.RemovePage(removedPage);
            }

            if (removed.Count > 0)
            {
                await navigationPage.PopAsync();
            }

            foreach (Page removedPage in removed)
            {
                PageUtilities.OnNavigatedFrom(removedPage, segmentParameters);
                PageUtilities.DestroyPage(removedPage);
            }

            PageUtilities.OnNavigatedTo(stack[index], segmentParameters);
        }

        protected virtual Page CreatePageFromSegment(string segment)
        {
            string name = UriParsingHelper.GetSegmentName(segment);
            object view;
            try
            {
                view = Container.Resolve(typeof(object), name);
            }
            catch (Exception exception)
            {
                throw PageNavigationRegistry.GetPageType(name) == null
                    ? new NavigationException($"{NavigationException.NoPageIsRegistered}: {name}", null, exception)
                    : new NavigationException($"{NavigationException.ErrorCreatingPage}: {name}", null, exception);
            }

            if (!(view is Page page))
            {
                throw new NavigationException($"{name} is not a Page.", null);
            }

            // This stub configures only TabbedPage children, and selectedTab can choose only a tab
            // that already exists. Prism also configures CarouselPage children and can build tabs
            // from createTab parameters.
            if (page is TabbedPage tabbedPage)
            {
                foreach (Page child in tabbedPage.Children)
                {
                    ConfigurePage(child);
                    if (child is NavigationPage childNavigation && childNavigation.RootPage != null)
                    {
                        ConfigurePage(childNavigation.RootPage);
                    }
                }

                NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(segment, null, NavigationMode.New);
                if (segmentParameters.TryGetValue(SelectedTabKey, out string selectedTab) && PageNavigationRegistry.GetPageType(selectedTab) is Type tabType)
                {
                    tabbedPage.CurrentPage = tabbedPage.Children.FirstOrDefault(c => c.GetType() == tabType) ?? tabbedPage.CurrentPage;
                }
            }

            ConfigurePage(page);
            return page;
        }

        protected void ConfigurePage(Page page)
        {
            if (page.GetValue(ViewModelLocator.AutowireViewModelProperty) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            PageBehaviorFactory?.ApplyPageBehaviors(page);
        }

        protected static NavigationPage GetNavigationHost(Page page, out Page hostPage)
        {
            hostPage = page;
            while (hostPage?.Parent is TabbedPage || hostPage?.Parent is CarouselPage || hostPage?.Parent is FlyoutPage)
            {
                hostPage = (Page)hostPage.Parent;
            }

            return hostPage?.Parent as NavigationPage;
        }

        private static bool? GetSegmentModal(string segment)
        {
            NavigationParameters segmentParameters = UriParsingHelper.GetSegmentParameters(segment, null, NavigationMode.New);
            return segmentParameters.TryGetValue(UseModalNavigationKey, out bool modal) ? modal : null;
        }

        protected virtual void PublishError(INavigationError error)
        {
            if (Container is IContainerRegistry registry && registry.IsRegistered(typeof(IEventAggregator)))
            {
                ((IEventAggregator)Container.Resolve(typeof(IEventAggregator))).GetEvent<NavigationErrorEvent>().Publish(error);
            }
        }

        private async Task<INavigationResult> Run(Uri uri, INavigationParameters parameters, Func<Task> operation)
        {
            Interlocked.Increment(ref _serviceOperations);
            try
            {
                await operation();
                return new NavigationResult { Success = true };
            }
            catch (Exception exception)
            {
                PublishError(new NavigationError(exception, parameters, uri));

                return new NavigationResult { Success = false, Exception = exception };
            }
            finally
            {
                Interlocked.Decrement(ref _serviceOperations);
            }
        }
    }
}
