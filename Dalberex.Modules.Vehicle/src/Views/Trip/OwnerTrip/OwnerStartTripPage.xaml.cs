/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip {
    public partial class OwnerStartTripPage : ContentPage {
        public OwnerStartTripPage() {
            // Loads the XAML-defined controls; they are unset before this call.
            InitializeComponent();
        }
    }
}
