/*
 * Code-behind for a popup page whose content is defined entirely in its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Calendar.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class TripTimePickerPopup : PopupPage
    {
        public TripTimePickerPopup()
        {
            // Builds the XAML-defined content; without this call the popup shows nothing.
            InitializeComponent();
        }
    }
}
