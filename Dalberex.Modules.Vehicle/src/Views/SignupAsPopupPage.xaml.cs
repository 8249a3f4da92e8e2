/*
 * Code-behind for a popup page whose layout comes from compiled XAML, with overrides that set how
 * back presses and background taps are handled.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Vehicle.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SignupAsPopupPage : PopupPage
    {
        public SignupAsPopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press unhandled here, so the default handling
            // applies.
            return false;
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning true asks for the popup to close on a background tap, without consulting
            // the base implementation.
            return true;
        }
    }
}
