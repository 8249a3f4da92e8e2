/*
 * Reactive page typed to BookingAvailabilityPageViewModel. Its constructor only loads the page's
 * XAML, which is compiled ahead of time by the attribute.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BookingAvailabilityPage : ReactiveContentPage<BookingAvailabilityPageViewModel>
    {
        public BookingAvailabilityPage()
        {
            InitializeComponent();
        }
    }
}
