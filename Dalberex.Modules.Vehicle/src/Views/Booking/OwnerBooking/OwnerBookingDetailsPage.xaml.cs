/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerBookingDetailsPage : ContentPage
    {
        public OwnerBookingDetailsPage ()
        {
            // Builds the elements declared in XAML; named elements stay null until this call runs.
            InitializeComponent ();
        }
    }
}
