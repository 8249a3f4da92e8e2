/*
 * Xamarin.Forms page code-behind whose only logic is loading its XAML layout.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class OwnerTripStartedSuccessfullyPage : ContentPage
    {
        public OwnerTripStartedSuccessfullyPage()
        {
            // Builds the controls declared in the paired XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
