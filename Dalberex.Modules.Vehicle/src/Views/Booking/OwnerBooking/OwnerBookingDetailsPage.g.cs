using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Booking.OwnerBooking
{
    public sealed partial class OwnerBookingDetailsPage : ContentPage
    {
        private void BindBookingActions(Button acceptButton, Button rejectButton)
        {
            acceptButton.SetBinding(Button.TextProperty, nameof(OwnerBookingDetailsPageViewModel.AcceptButtonText));
            acceptButton.SetBinding(Button.CommandProperty, nameof(OwnerBookingDetailsPageViewModel.ConfirmBookingCommand));
            rejectButton.SetBinding(Button.CommandProperty, nameof(OwnerBookingDetailsPageViewModel.RejectBookingCommand));
        }
    }
}
