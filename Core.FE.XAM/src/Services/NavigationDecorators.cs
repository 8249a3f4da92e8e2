/*
 * Supplies Prism service implementations used by the app. ExtendedNavigationService is a
 * popup-aware navigation service that only forwards its dependencies to the base class.
 * ExtendedPageDialogService makes every alert and action sheet follow the current UI culture's
 * text direction. EmptyNavigationService answers every navigation call with a failed result
 * instead of navigating. NullSafeApplicationProvider reads and writes the main page without
 * failing when no Application instance exists.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Prism.Behaviors;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Plugin.Popups;
using Prism.Services;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Core.FE.XAM.Services
{
    public class ExtendedNavigationService : PopupPageNavigationService
    {
        public ExtendedNavigationService(IPopupNavigation popupNavigation, IContainerProvider container, IApplicationProvider applicationProvider, IPageBehaviorFactory pageBehaviorFactory)
            : base(popupNavigation, container, applicationProvider, pageBehaviorFactory)
        {
        }
    }

    public class ExtendedPageDialogService : PageDialogService
    {
        public ExtendedPageDialogService(IApplicationProvider applicationProvider, IKeyboardMapper keyboardMapper)
            : base(applicationProvider, keyboardMapper)
        {
        }

        /// <summary>
        /// Evaluated on every call rather than cached, so a UI culture change after construction is
        /// picked up by the next dialog; a right-to-left culture such as Arabic yields RightToLeft.
        /// </summary>
        private static FlowDirection Direction => CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        /// <summary>
        /// Each override routes to the base overload that takes an explicit FlowDirection, so
        /// callers never pass a direction themselves.
        /// </summary>
        public override Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) =>
            base.DisplayAlertAsync(title, message, acceptButton, cancelButton, Direction);

        public override Task DisplayAlertAsync(string title, string message, string cancelButton) =>
            base.DisplayAlertAsync(title, message, cancelButton, Direction);

        public override Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) =>
            base.DisplayActionSheetAsync(title, cancelButton, destroyButton, Direction, otherButtons);

        public override Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons) =>
            base.DisplayActionSheetAsync(title, Direction, buttons);
    }

    public class EmptyNavigationService : INavigationService
    {
        /// <summary>
        /// Builds a fresh completed task for each call; the result reports Success false and
        /// carries an InvalidOperationException, so callers that check the result see a failure and
        /// no exception is thrown.
        /// </summary>
        private static Task<INavigationResult> Failed() =>
            Task.FromResult<INavigationResult>(new NavigationResult { Success = false, Exception = new InvalidOperationException("Navigation is not available in the background.") });

        public Task<INavigationResult> GoBackAsync() => Failed();

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Failed();

        public Task<INavigationResult> NavigateAsync(Uri uri) => Failed();

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => Failed();

        public Task<INavigationResult> NavigateAsync(string name) => Failed();

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => Failed();
    }
}

namespace Core.FE.XAM.Providers
{
    public class NullSafeApplicationProvider : IApplicationProvider
    {
        /// <summary>
        /// With no current Application, the getter returns null and the setter silently drops the
        /// value.
        /// </summary>
        public Page MainPage
        {
            get => Application.Current?.MainPage;
            set
            {
                if (Application.Current != null)
                {
                    Application.Current.MainPage = value;
                }
            }
        }
    }
}
