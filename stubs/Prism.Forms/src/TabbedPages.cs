// Stand-in for Prism.Forms (Prism 8): tab selection through the navigation service.
using System;
using System.Threading.Tasks;

namespace Prism.Navigation.TabbedPages
{
    public static class TabbedPageNavigationExtensions
    {
        public static Task<INavigationResult> SelectTabAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
        {
            return navigationService is PageNavigationService pageNavigationService
                ? pageNavigationService.SelectTabAsync(name, parameters)
                : Task.FromResult<INavigationResult>(new NavigationResult { Exception = new NotSupportedException($"{navigationService.GetType().Name} cannot select tabs.") });
        }
    }
}
