/*
 * Code-behind for a popup with start and end price controls that sets each control's ApplyLimits
 * to false once it has focus.
 */
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickPricingOptionsPopUp : PickPricingOptionsPopUpBase
    {
        public PickPricingOptionsPopUp()
        {
            // Builds the controls declared in XAML, including StartPrice and EndPrice, which both
            // handlers use.
            InitializeComponent();
        }

        private void StartPrice_Focused(object sender, FocusEventArgs e)
        {
            // Nothing in this class sets ApplyLimits back to true.
            if (StartPrice.IsFocused)
                StartPrice.ApplyLimits = false;
        }

        private void EndPrice_Focused(object sender, FocusEventArgs e)
        {
            if (EndPrice.IsFocused)
                EndPrice.ApplyLimits = false;
        }
    }
}
