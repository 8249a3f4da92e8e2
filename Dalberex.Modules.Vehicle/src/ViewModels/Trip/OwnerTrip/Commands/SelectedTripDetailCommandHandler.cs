/*
 * Opens the detail page for the owner's selection on the trips page, choosing the target by the
 * current tab index. Indexes 0 and 1 pass SelectedRequest to the owner booking details page.
 * Indexes 2 and 3 pass SelectedTrip to the owner trip details page.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    internal sealed class SelectedTripDetailCommandHandler : BaseCommandHandler<TripsPageViewModel>
    {
        public SelectedTripDetailCommandHandler(TripsPageViewModel context)
            : base(nameof(Vehicle), nameof(SelectedTripDetailCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // Any other index, such as 4 or -1, matches no case, and nothing happens.
            switch (Context.AllSelectedIndex)
            {
                case 0:
                case 1:
                    // A null selection also skips navigation; for example, index 1 with no
                    // SelectedRequest does nothing.
                    if (Context.SelectedRequest != null)
                    {
                        await Context.NavigationService.NavigateAsync(
                            "Booking_OwnerBookingDetails",
                            new Prism.Navigation.NavigationParameters
                            {
                                { "BookingOwner", Context.SelectedRequest }
                            });
                    }

                    break;
                case 2:
                case 3:
                    // Same rule for trips: with index 3 and a null SelectedTrip the handler
                    // returns without navigating.
                    if (Context.SelectedTrip != null)
                    {
                        await Context.NavigationService.NavigateAsync(
                            "Trip_OwnerTripDetails",
                            new Prism.Navigation.NavigationParameters
                            {
                                { "OwnerTripDetails", Context.SelectedTrip }
                            });
                    }

                    break;
            }
        }
    }
}
