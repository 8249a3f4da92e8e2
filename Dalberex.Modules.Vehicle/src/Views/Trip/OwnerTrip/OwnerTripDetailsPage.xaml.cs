/*
 * Xamarin.Forms page code-behind whose layout comes entirely from XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using Xamarin.Forms;

    public partial class OwnerTripDetailsPage : ContentPage
    {
        public OwnerTripDetailsPage()
        {
            // Builds the XAML-declared controls; named element fields stay null until this runs.
            this.InitializeComponent();
        }
    }
}
