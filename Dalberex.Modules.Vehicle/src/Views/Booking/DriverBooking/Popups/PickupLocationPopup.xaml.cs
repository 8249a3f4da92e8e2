/*
 * Code-behind that loads this popup's XAML layout, which is compiled at build time, when the popup
 * is constructed.
 */
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking.Popups;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickupLocationPopup : PickupLocationPopupBase
    {
        public PickupLocationPopup()
        {
            // Elements named in the XAML stay null until this call builds them.
            InitializeComponent();
        }
    }
}
