/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class KmsPackagesPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds that XAML content; without it the page stays empty.
        /// </summary>
        public KmsPackagesPage() => InitializeComponent();
    }
}
