/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptRequestSuccessfulPage : ContentPage
    {
        public AcceptRequestSuccessfulPage()
        {
            // Builds the XAML-defined controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
