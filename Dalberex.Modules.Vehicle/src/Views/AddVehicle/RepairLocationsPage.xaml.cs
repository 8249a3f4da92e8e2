/*
 * Xamarin.Forms page whose content is defined entirely in its XAML markup.
 */
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle {
    public sealed partial class RepairLocationsPage : ContentPage {
        public RepairLocationsPage() {
            // Loads the controls declared in XAML, which the page needs before use.
            InitializeComponent();
        }
    }
}
