/*
 * Builds this popup's visual tree at runtime from the XAML tied to its type.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    /// <summary>
    /// Show all promos popup
    /// </summary>
    public sealed partial class AllPromosPopup : PopupPage
    {
        private void __InitComponentRuntime() {
            // Applies the parsed XAML to this instance.
            this.LoadFromXaml(typeof(AllPromosPopup));
        }
    }
}
