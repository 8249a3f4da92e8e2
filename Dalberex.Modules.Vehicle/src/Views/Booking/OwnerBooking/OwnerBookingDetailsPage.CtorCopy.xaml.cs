/*
 * Defines a Xamarin.Forms page whose markup is compiled at build time and loaded when the page is
 * constructed.
 */
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerBookingDetailsPage : ContentPage
    {
        public OwnerBookingDetailsPage()
        {
            // Loads the page's markup; until this runs, its elements and named fields are not yet
            // created.
            InitializeComponent();
        }
    }
}
