/*
 * Shows one shared loading popup with a running activity indicator and removes it on request.
 * Repeated shows, or hides while nothing is shown, do nothing.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public static class XamarinLoadingPopupDialogService
    {
        private static PopupPage _loadingPopup;

        public static void ToggleLoadingPopup(bool show)
        {
            if (show && _loadingPopup == null)
            {
                _loadingPopup = new PopupPage { Content = new ActivityIndicator { IsRunning = true } };
                PopupNavigation.Instance.PushAsync(_loadingPopup);
            }
            else if (!show && _loadingPopup != null)
            {
                var popup = _loadingPopup;
                // The field is cleared before removal starts, so a show issued right after creates
                // a new popup. The push and remove tasks are not awaited.
                _loadingPopup = null;
                PopupNavigation.Instance.RemovePageAsync(popup);
            }
        }
    }
}
