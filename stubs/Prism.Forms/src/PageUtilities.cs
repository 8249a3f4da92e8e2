// Stand-in for Prism.Forms (Prism 8): page helpers that call the lifecycle hooks on pages and their view models.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public static class PageUtilities
    {
        public static event Action<Page> PageDestroyed;

        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }

            if (view is BindableObject element && element.BindingContext is T viewModelAsT && !ReferenceEquals(element.BindingContext, view))
            {
                action(viewModelAsT);
            }
        }

        public static async Task InvokeViewAndViewModelActionAsync<T>(object view, Func<T, Task> action) where T : class
        {
            if (view is T viewAsT)
            {
                await action(viewAsT);
            }

            if (view is BindableObject element && element.BindingContext is T viewModelAsT && !ReferenceEquals(element.BindingContext, view))
            {
                await action(viewModelAsT);
            }
        }

        public static Page GetCurrentPage(Page mainPage)
        {
            if (mainPage == null)
            {
                return null;
            }

            Page modal = mainPage.Navigation.ModalStack.LastOrDefault();
            return GetLeaf(modal ?? mainPage);
        }

        public static Page GetLeaf(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                    return GetLeaf(navigationPage.CurrentPage);
                case TabbedPage tabbedPage when tabbedPage.CurrentPage != null:
                    return GetLeaf(tabbedPage.CurrentPage);
                case FlyoutPage flyoutPage when flyoutPage.Detail != null:
                    return GetLeaf(flyoutPage.Detail);
                default:
                    return page;
            }
        }

        public static Page GetActiveRoot(Page page)
        {
            Page root = page;
            while (root?.Parent is TabbedPage parent && parent.CurrentPage == root)
            {
                root = parent;
            }

            return root;
        }

        public static IEnumerable<Page> GetActiveChain(Page page)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;
            if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null)
            {
                Page tab = tabbedPage.CurrentPage;
                yield return tab;
                if (tab is NavigationPage tabNavigation && tabNavigation.CurrentPage != null)
                {
                    yield return tabNavigation.CurrentPage;
                }
            }
        }

        public static async Task<bool> CanNavigateAsync(Page page, INavigationParameters parameters)
        {
            foreach (Page target in GetActiveChain(page))
            {
                bool canNavigate = true;
                PageUtilities.InvokeViewAndViewModelAction<IConfirmNavigation>(target, v => canNavigate &= v.CanNavigate(parameters));
                await InvokeViewAndViewModelActionAsync<IConfirmNavigationAsync>(target, async v => canNavigate &= await v.CanNavigateAsync(parameters));
                if (!canNavigate)
                {
                    return false;
                }
            }

            return true;
        }

        public static async Task OnInitializedAsync(Page page, INavigationParameters parameters)
        {
            IEnumerable<Page> targets = page is TabbedPage tabbedPage
                ? new[] { page }.Concat(tabbedPage.Children.SelectMany(c => c is NavigationPage n && n.CurrentPage != null ? new[] { c, n.CurrentPage } : new[] { c }))
                : new[] { page };
            foreach (Page target in targets.ToList())
            {
                InvokeViewAndViewModelAction<IInitialize>(target, v => v.Initialize(parameters));
                await InvokeViewAndViewModelActionAsync<IInitializeAsync>(target, v => v.InitializeAsync(parameters));
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            foreach (Page target in GetActiveChain(page).ToList())
            {
                InvokeViewAndViewModelAction<INavigatedAware>(target, v => v.OnNavigatedFrom(parameters));
                if (target.Parent is TabbedPage)
                {
                    SetIsActive(target, false);
                }
            }
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            foreach (Page target in GetActiveChain(page).ToList())
            {
                InvokeViewAndViewModelAction<INavigatedAware>(target, v => v.OnNavigatedTo(parameters));
                if (target.Parent is TabbedPage)
                {
                    SetIsActive(target, true);
                }
            }
        }

        public static void SetIsActive(Page page, bool isActive)
        {
            InvokeViewAndViewModelAction<IActiveAware>(page, v => SetIsActive(v, isActive));
            if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                InvokeViewAndViewModelAction<IActiveAware>(navigationPage.CurrentPage, v => SetIsActive(v, isActive));
            }
        }

        private static void SetIsActive(IActiveAware activeAware, bool isActive)
        {
            if (activeAware.IsActive != isActive)
            {
                activeAware.IsActive = isActive;
            }
        }

        public static void DestroyPage(Page page)
        {
            if (page == null)
            {
                return;
            }

            switch (page)
            {
                case NavigationPage navigationPage:
                    foreach (Page child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                    {
                        DestroyPage(child);
                    }

                    break;
                case TabbedPage tabbedPage:
                    foreach (Page child in tabbedPage.Children.Reverse().ToList())
                    {
                        DestroyPage(child);
                    }

                    break;
                case FlyoutPage flyoutPage:
                    DestroyPage(flyoutPage.Flyout);
                    DestroyPage(flyoutPage.Detail);
                    break;
            }

            InvokeViewAndViewModelAction<IDestructible>(page, v => v.Destroy());
            PageDestroyed?.Invoke(page);
            page.Behaviors?.Clear();
            page.BindingContext = null;
        }

        public static void DestroyWithModalStack(Page page, IEnumerable<Page> modalStack)
        {
            foreach (Page modal in modalStack.Reverse().ToList())
            {
                DestroyPage(modal);
            }

            DestroyPage(page);
        }
    }
}
