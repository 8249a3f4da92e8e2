/*
 * Rejects a trip extension from the owner's trip details page. It shows a loading indicator, sends
 * the rejection through the context's booking service, marks both the extension booking and the
 * page's extension status as rejected, confirms with an alert, and hides the indicator. All state
 * lives on the page view model passed in as context.
 */
using Dalberex.Modules.Vehicle.Enums;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Constants;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails
{
    internal sealed class RejectExtensionCommandHandler : BaseCommandHandler<OwnerTripDetailsPageViewModel>
    {
        public RejectExtensionCommandHandler(OwnerTripDetailsPageViewModel context)
            : base(nameof(Vehicle), nameof(RejectExtensionCommandHandler), context)
        {
        }

        /// <summary>
        /// Rejects the extension on the server with a fixed reason, then updates local state to
        /// match.
        /// </summary>
        protected override async Task DoHandle()
        {
            // HideLoading at the end runs only when every await before it succeeds.
            Context.ShowLoading();

            // Every rejection from this page sends the same reason: type UserDefined, system code
            // "other" and an empty user text.
            await Context.BookingService.RejectExtendedBooking(new RejectExtendedBooking
            {
                ExtendedBookingCode = Context.ExtensionBookingDetails.BookingCode,
                RejectionReason = new BookingRejectionReason
                {
                    Type = RejectionType.UserDefined,
                    SystemDefinedReasonCode = "other",
                    UserDefinedReason = string.Empty
                }
            });

            // The local status changes only after the server call completes.
            Context.ExtensionBookingDetails.BookingStatus = (int)BookingStatus.Rejected;
            Context.TripExtensionStatus = TripExtensionStatus.Rejected;

            // The alert is awaited, so the loading indicator stays visible until the user
            // dismisses it.
            await PageDialogService.DisplayAlertAsync(
                AppResource.reject,
                AppResource.extRequestRejectSuccess,
                Core.FE.XAM.Resources.AppResource.ok);

            Context.HideLoading();
        }
    }
}
