/*
 * Finds the page a user is currently looking at in a Xamarin.Forms page tree, and collects the
 * INavigation of every reachable page to do so. GetCurrentPage first asks
 * GetAllINavigationInstancesDictionary for the navigation instances under the given page. If any
 * of them has a non-empty modal stack, the top modal page wins; otherwise it descends through
 * flyout, tabbed and navigation containers by their visible child. The dictionary comes from two
 * depth-first walks, one over navigation stacks and container children and one over modal stacks,
 * each using its dictionary keys as a visited set. GetAllPageParents separately walks upward
 * through Parent links.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Xamarin.Forms;

namespace Dalberex.Views.Helpers
{
    internal static class PageTreeWalker
    {
        /// <summary>
        /// Returns null for a null page and for any page type none of the branches handle. Each
        /// recursive step rebuilds the navigation dictionary for the child subtree, so the modal
        /// check repeats at every level.
        /// </summary>
        [return: MaybeNull]
        internal static Page GetCurrentPage([AllowNull] this Page page)
        {
            if (page == null)
            {
                return null;
            }

            // Casting to a nullable pair makes LastOrDefault yield null when nothing matches,
            // instead of a default pair whose Value is null. The last matching entry in
            // enumeration order is taken, and modal-walk entries are added after normal ones.
            var navigationInstance = page
                .GetAllINavigationInstancesDictionary()
                .Cast<KeyValuePair<Page, INavigation>?>()
                .LastOrDefault(navigationInstance => navigationInstance?.Value.ModalStack.Count > 0);

            if (navigationInstance != null)
            {
                // The top modal page is returned as is, without descending into it.
                return navigationInstance.Value.Value.ModalStack.Last();
            }

            if (page is FlyoutPage parentMasterDetailPage)
            {
                Page currentPage;
                // An open flyout covers the detail, so the flyout side is followed; otherwise the
                // detail side is.
                if (parentMasterDetailPage.IsPresented)
                {
                    currentPage = GetCurrentPage(parentMasterDetailPage.Flyout);
                }
                else
                {
                    currentPage = GetCurrentPage(parentMasterDetailPage.Detail);
                }

                return currentPage;
            }

            if (page is ContentPage contentPage)
            {
                // A content page with pages pushed on its navigation returns the last pushed one,
                // so a stack of [A, B] gives B. With an empty stack the page itself is current.
                var lastNavigated = contentPage.Navigation.NavigationStack.Count == 0
                    ? contentPage
                    : contentPage.Navigation.NavigationStack.Last();

                return lastNavigated;
            }

            // Tabbed-style containers follow their selected child.
            if (page is MultiPage<Page> multiPage)
            {
                return GetCurrentPage(multiPage.CurrentPage);
            }

            if (page is NavigationPage navigationPage)
            {
                return GetCurrentPage(navigationPage.CurrentPage);
            }

            // Any other page type has no known current page.
            return null;
        }

        /// <summary>
        /// Yields the page first, then each ancestor upward, stopping at the first Parent that is
        /// null or not a Page. A null page gives an empty sequence.
        /// </summary>
        [return: NotNull]
        internal static IEnumerable<Page> GetAllPageParents([AllowNull] this Page page)
        {
            if (page == null)
            {
                yield break;
            }

            yield return page;

            var currentPage = page;
            while (currentPage.Parent is Page parentPage)
            {
                yield return parentPage;

                currentPage = parentPage;
            }
        }

        [return: NotNull]
        internal static Dictionary<Page, INavigation> GetAllINavigationInstancesDictionary(
            [AllowNull] this Page page)
        {
            if (page == null)
            {
                return new Dictionary<Page, INavigation>(0);
            }

            Dictionary<Page, INavigation> returnDictionary = new Dictionary<Page, INavigation>();
            Dictionary<Page, INavigation> allNormalNavigationPageDictionary = new Dictionary<Page, INavigation>();
            Dictionary<Page, INavigation> allModalNavigationPageDictionary = new Dictionary<Page, INavigation>();

            // Both walks start from the same page but fill separate dictionaries, so each keeps
            // its own visited set. The modal walk does not record the starting page itself.
            AddNavigationInstancesForNormalNavigationPagesToDictionary(page, allNormalNavigationPageDictionary);
            AddNavigationInstancesForModalPagesToDictionary(page, allModalNavigationPageDictionary);

            foreach (var navigationInstance in allNormalNavigationPageDictionary)
            {
                returnDictionary.Add(navigationInstance.Key, navigationInstance.Value);
            }

            // Modal entries go in after normal ones. A page found by both walks makes Add throw
            // ArgumentException.
            foreach (var navigationInstance in allModalNavigationPageDictionary)
            {
                returnDictionary.Add(navigationInstance.Key, navigationInstance.Value);
            }

            return returnDictionary;
        }

        private static void AddNavigationInstancesForNormalNavigationPagesToDictionary(
            [AllowNull] Page page,
            [DisallowNull] IDictionary<Page, INavigation> navigationInstances,
            NavigationWalkingMode navigationWalkingMode = NavigationWalkingMode.Full)
        {
            // The key check doubles as the visited set, so a page reached twice, through a stack
            // and through a container or via a reference cycle, is handled only once.
            if (page == null || navigationInstances.ContainsKey(page))
            {
                return;
            }

            navigationInstances.Add(page, page.Navigation);

            // Children are the page's navigation stack followed by the container children chosen
            // by the mode. Current takes only the visible branch, while Full takes both flyout
            // sides, every tab and every stacked page. Non-container pages contribute only their
            // stack.
            var children = page.Navigation.NavigationStack
                .Concat(page switch
                {
                    FlyoutPage flyoutPage => navigationWalkingMode switch
                    {
                        NavigationWalkingMode.Current => new[]
                        {
                            flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail,
                        },
                        NavigationWalkingMode.Full => new[] { flyoutPage.Flyout, flyoutPage.Detail },
                        _ => Enumerable.Empty<Page>()
                    },
                    MultiPage<Page> multiPage => navigationWalkingMode switch
                    {
                        NavigationWalkingMode.Current => new[] { multiPage.CurrentPage },
                        NavigationWalkingMode.Full => multiPage.Children,
                        _ => Enumerable.Empty<Page>()
                    },
                    NavigationPage navigationPage => navigationWalkingMode switch
                    {
                        NavigationWalkingMode.Current => new[] { navigationPage.CurrentPage },
                        NavigationWalkingMode.Full => navigationPage.Pages,
                        _ => Enumerable.Empty<Page>()
                    },
                    _ => Enumerable.Empty<Page>()
                });

            foreach (var child in children)
            {
                AddNavigationInstancesForNormalNavigationPagesToDictionary(child, navigationInstances,
                    navigationWalkingMode);
            }
        }

        /// <summary>
        /// Records each page on the given page's modal stack with its own INavigation. It then runs
        /// the normal walk over each modal page's navigation stack into the same dictionary, so
        /// pages under a modal are collected too.
        /// </summary>
        private static void AddNavigationInstancesForModalPagesToDictionary(
            [AllowNull] Page page,
            [DisallowNull] IDictionary<Page, INavigation> navigationInstances,
            NavigationWalkingMode navigationWalkingMode = NavigationWalkingMode.Full)
        {
            if (page == null || navigationInstances.ContainsKey(page))
            {
                return;
            }

            var modalPagesToAdd = page.Navigation.ModalStack;
            foreach (var modalPageToAdd in modalPagesToAdd)
            {
                // A modal page that is already recorded is skipped along with its stack.
                if (navigationInstances.ContainsKey(modalPageToAdd))
                {
                    continue;
                }

                navigationInstances.Add(modalPageToAdd, modalPageToAdd.Navigation);

                AddNavigationInstancesForModalPagesToDictionary(modalPageToAdd, navigationInstances,
                    navigationWalkingMode);

                foreach (var normalPageToAdd in modalPageToAdd.Navigation.NavigationStack)
                {
                    AddNavigationInstancesForNormalNavigationPagesToDictionary(normalPageToAdd,
                        navigationInstances, navigationWalkingMode);
                }
            }
        }

        /// <summary>
        /// Selects how far the normal walk descends into containers; both walks here default to
        /// Full.
        /// </summary>
        private enum NavigationWalkingMode
        {
            Current,
            Full
        }
    }
}
