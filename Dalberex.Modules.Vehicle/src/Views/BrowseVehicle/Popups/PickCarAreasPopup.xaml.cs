/*
 * Code-behind for a popup view whose only logic is building its XAML-compiled layout when
 * constructed.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickCarAreasPopup : PickCarAreasPopupBase
    {
        public PickCarAreasPopup()
        {
            // Builds the XAML-declared content, so without this call the popup would show nothing.
            InitializeComponent();
        }
    }
}
