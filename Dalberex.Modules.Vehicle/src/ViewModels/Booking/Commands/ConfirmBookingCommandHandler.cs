/*
 * Accepts the selected booking request from the owner booking details page while a loading
 * indicator is shown. A normal booking is accepted through the booking service, and the app then
 * navigates to the acceptance-success page, passing the booking under "BookingOwner". An extension
 * request uses a separate accept call, shows a success alert and goes back.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.Commands
{
    internal sealed class ConfirmBookingCommandHandler : BaseCommandHandler<OwnerBookingDetailsPageViewModel>
    {
        public ConfirmBookingCommandHandler(OwnerBookingDetailsPageViewModel context) : base(
            "Vehicle",
            nameof(ConfirmBookingCommandHandler),
            context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            if (!Context.SelectedBooking.IsBookingExtension)
            {
                await Context.BookingService.AcceptBooking(Context.SelectedBooking.BookingCode);
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack instead of pushing onto it.
                await Context.NavigationService.NavigateAsync("/NavigationPage/Booking_AcceptRequestSuccessful",
                    new NavigationParameters
                    {
                        {"BookingOwner", Context.SelectedBooking}
                    });
            }
            else
            {
                await Context.BookingService.AcceptExtendedBooking(Context.SelectedBooking.BookingCode);
                
                await PageDialogService.DisplayAlertAsync(
                    AppResource.accepted,
                    AppResource.extRequestAcceptSuccess,
                    Core.FE.XAM.Resources.AppResource.ok);
                
                await Context.NavigationService.GoBackAsync();
            }

            // This is reached only after the navigation or the alert and the go-back have
            // finished.
            Context.HideLoading();
        }
    }
}
