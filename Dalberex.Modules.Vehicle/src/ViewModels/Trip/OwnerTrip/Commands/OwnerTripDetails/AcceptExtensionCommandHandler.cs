/*
 * Accepts a trip extension from the owner's trip details page. It shows a loading indicator and
 * asks the booking service to accept the extension by booking code. It then marks the booking as
 * started and the extension as accepted, and confirms with an alert before hiding the indicator.
 */
using Dalberex.Modules.Vehicle.Enums;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Constants;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails
{
    internal sealed class AcceptExtensionCommandHandler : BaseCommandHandler<OwnerTripDetailsPageViewModel>
    {
        public AcceptExtensionCommandHandler(OwnerTripDetailsPageViewModel context)
            : base(nameof(Vehicle), nameof(RejectExtensionCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            await Context.BookingService.AcceptExtendedBooking(Context.ExtensionBookingDetails.BookingCode);

            // Local state changes only after the service call returns, so an exception from the
            // call leaves both statuses as they were.
            Context.ExtensionBookingDetails.BookingStatus = (int)BookingStatus.Started;
            Context.TripExtensionStatus = TripExtensionStatus.Accepted;

            // The alert is awaited, so the loading indicator stays up until the user dismisses it.
            await PageDialogService.DisplayAlertAsync(
                AppResource.accepted,
                AppResource.extRequestAcceptSuccess,
                Core.FE.XAM.Resources.AppResource.ok);

            Context.HideLoading();
        }
    }
}
