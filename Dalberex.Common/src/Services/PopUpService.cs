/*
 * Opens a popup through Prism navigation and waits for a typed result. It hands the popup a
 * callback under DismissActionKey and watches the popup stack to learn which page was pushed; it
 * finishes with the callback's value, or with default if that page is popped some other way.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Prism.Navigation;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Dalberex.Common.Services
{
    public sealed class PopUpService : IPopUpService
    {
        private readonly INavigationService _navigationService;

        public PopUpService(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string DismissActionKey => "DismissAction";

        public async Task<T> ShowResultPopUpAsync<T>(string route, INavigationParameters navigationParameters = null)
        {
            // RunContinuationsAsynchronously keeps the awaiting caller from resuming inside the
            // popup event or callback that sets the result.
            var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            PopupPage shownPage = null;

            // Only the first page pushed after subscribing is recorded and taken as this popup;
            // later pushes are ignored.
            void OnPushed(object sender, PopupNavigationEventArgs e) => shownPage ??= e.Page;

            void OnPopped(object sender, PopupNavigationEventArgs e)
            {
                if (e.Page == shownPage)
                {
                    result.TrySetResult(default);
                }
            }

            var parameters = new NavigationParameters();
            if (navigationParameters != null)
            {
                foreach (var parameter in navigationParameters)
                {
                    parameters.Add(parameter.Key, parameter.Value);
                }
            }

            // Only the first value is kept, and only that call navigates back, and only while the
            // popup is still on the stack, so a repeated call changes nothing.
            parameters.Add(DismissActionKey, new Func<T, Task>(async value =>
            {
                if (result.TrySetResult(value) && shownPage != null && PopupNavigation.Instance.PopupStack.Contains(shownPage))
                {
                    await _navigationService.GoBackAsync();
                }
            }));

            PopupNavigation.Instance.Pushed += OnPushed;
            PopupNavigation.Instance.Popped += OnPopped;
            try
            {
                var navigation = await _navigationService.NavigateAsync(route, parameters);
                // A failed navigation rethrows its exception when there is one; otherwise default
                // is returned without waiting on the popup.
                if (!navigation.Success)
                {
                    if (navigation.Exception != null)
                    {
                        throw navigation.Exception;
                    }

                    return default;
                }

                return await result.Task;
            }
            finally
            {
                // The handlers are removed on every exit path, so none outlives this call.
                PopupNavigation.Instance.Pushed -= OnPushed;
                PopupNavigation.Instance.Popped -= OnPopped;
            }
        }
    }
}
