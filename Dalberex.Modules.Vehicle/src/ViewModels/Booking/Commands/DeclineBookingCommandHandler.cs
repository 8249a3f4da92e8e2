/*
 * Handles the decline action on an owner's booking details page. For an ordinary booking it
 * re-fetches the booking's current status from the booking service, then either opens the
 * rejection-reason page or explains why declining is not allowed. For a booking extension it
 * rejects straight away with a system-defined reason. A loading indicator spans the whole
 * operation.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.Commands
{
    internal sealed class DeclineBookingCommandHandler : BaseCommandHandler<OwnerBookingDetailsPageViewModel>
    {
        public DeclineBookingCommandHandler(OwnerBookingDetailsPageViewModel context) : base("Vehicle", nameof(DeclineBookingCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            if (!Context.SelectedBooking.IsBookingExtension)
            {
                var response = await Context.BookingService.GetOwnerBookingDetails(Context.SelectedBooking.BookingCode);
                // The status comes from the fresh server response rather than the cached
                // SelectedBooking, so a status change made elsewhere since the page loaded is
                // caught here. Statuses other than the four listed fall through with no navigation
                // or alert.
                switch (response.Data.BookingStatus)
                {
                    case 0:
                        //Navigate to rejection reason page
                        await Context.NavigationService.NavigateAsync("Booking_RejectionReason", new NavigationParameters() { { "BookingOwner", Context.SelectedBooking } });
                        break;
                    case 2:
                        //Booking decline operation not allowed, this booking is already rejected
                        await PageDialogService.DisplayAlertAsync(null, AppResource.rejectedInvalidOperation, Core.FE.XAM.Resources.AppResource.ok);
                        break;
                    case 4:
                        await PageDialogService.DisplayAlertAsync(null, AppResource.cancelledInvalidOperation, Core.FE.XAM.Resources.AppResource.ok);
                        break;
                    case 5:
                        await PageDialogService.DisplayAlertAsync(null, AppResource.expiredInvalidOperation, Core.FE.XAM.Resources.AppResource.ok);
                        break;
                }
            }
            else
            {
                // The extension is rejected with the fixed reason code "other" and an empty user
                // text. The call's result is not inspected, and no navigation follows.
                await Context.BookingService.RejectExtendedBooking(new RejectExtendedBooking()
                {
                    ExtendedBookingCode = Context.SelectedBooking.BookingCode,
                    RejectionReason = new Dalberex.Modules.Vehicle.Models.Booking.BookingRejectionReason
                    {
                        Type = Enums.RejectionType.SystemDefined,
                        SystemDefinedReasonCode = "other",
                        UserDefinedReason = string.Empty
                    }
                });
            }
            Context.HideLoading();
        }
    }
}
