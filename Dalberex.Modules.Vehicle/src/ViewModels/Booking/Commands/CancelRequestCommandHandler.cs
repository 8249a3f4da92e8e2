/*
 * Cancels the selected booking from the owner booking details page once the user confirms. For a
 * booking that is not an extension, it first asks the booking service to cancel without forcing.
 * If that call is not accepted, the returned warning is shown and the user may retry as a forced
 * cancel. Extension requests go straight to a forced cancel. When any path reports the booking
 * cancelled, the booking is marked cancelled locally, the page is redrawn and navigation goes
 * back.
 */
using Dalberex.Modules.Vehicle.Enums;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.Commands
{
    internal sealed class CancelRequestCommandHandler : BaseCommandHandler<OwnerBookingDetailsPageViewModel>
    {
        public CancelRequestCommandHandler(OwnerBookingDetailsPageViewModel context) : base(
            VehicleModule.ModuleName,
            nameof(CancelRequestCommandHandler),
            context)
        {
        }

        protected override async Task DoHandle()
        {
            var confirmResult = await Context.PageDialogService.DisplayAlertAsync(
                AppResource.confirmCancel,
                AppResource.areYouSureCancel,
                AppResource.cancelBookingAlert,
                AppResource.ignore);

            // The user declined, so the handler returns before ShowLoading and there is no loading
            // indicator to hide.
            if (!confirmResult)
                    return;

            Context.ShowLoading();

            var isCancellationOccurred = false;
            
            // Extension requests skip the non-forced attempt and the warning dialog, and go
            // directly to a forced cancel.
            if (!Context.SelectedBooking.IsBookingExtension)
            {
                var confirmationResult =
                    await Context.BookingService.CancelBooking(Context.SelectedBooking.BookingCode, false);
                
                // The first call passes false for forcing. When it is not accepted, its
                // WarningMessage becomes the body of a second confirmation.
                if (!confirmationResult.Data.Cancelled)
                {
                    var cancellationResult = await PageDialogService.DisplayAlertAsync(
                        AppResource.confirmCancel,
                        confirmationResult.Data.WarningMessage,
                        AppResource.cancelBookingAlert,
                        Dalberex.Common.Resources.AppResource.dismiss);

                    if (cancellationResult)
                    {
                        // The forced cancel counts only if the server reports the booking
                        // cancelled.
                        var forcedResult =
                            await Context.BookingService.CancelBooking(Context.SelectedBooking.BookingCode, true);
                        if (forcedResult.Data.Cancelled)
                        {
                            await Context.PageDialogService.DisplayAlertAsync(
                                AppResource.tripCancelledTitle,
                                AppResource.tripCancelledMessage,
                                Core.FE.XAM.Resources.AppResource.ok);
                            isCancellationOccurred = true;
                        }
                    }
                }
                else
                {
                    // The non-forced call already cancelled the booking, so no success dialog is
                    // shown here, unlike in the forced path.
                    isCancellationOccurred = true;
                }
            }
            else
            {
                var result =
                    await Context.BookingService.CancelBooking(Context.SelectedBooking.BookingCode, true);
                if (result.Data.Cancelled)
                {
                    isCancellationOccurred = true;
                }
            }

            if (isCancellationOccurred)
            {
                // The status and CancelledBy fields are set in place rather than reloaded, so
                // DrawUi shows the cancellation before navigating back. CancelledBy is recorded as
                // the Guest role.
                Context.SelectedBooking.BookingStatus = (int) BookingStatus.Cancelled;
                Context.SelectedBooking.CancelledBy = (int) Common.Enums.UserRole.Guest;
                Context.DrawUi();
                await NavigationService.GoBackAsync();
            }

            // This runs whether or not a cancellation occurred, after any navigation back has
            // finished.
            Context.HideLoading();
        }
    }
}
