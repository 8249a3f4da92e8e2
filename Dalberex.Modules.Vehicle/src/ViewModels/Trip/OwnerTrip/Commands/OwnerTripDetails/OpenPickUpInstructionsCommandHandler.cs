/*
 * Navigates from the owner's trip details to the upcoming-trip page, passing the vehicle code and
 * the selected booking as parameters while a loading indicator is shown.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails
{
    internal sealed class OpenPickUpInstructionsCommandHandler : BaseCommandHandler<OwnerTripDetailsPageViewModel>
    {
        public OpenPickUpInstructionsCommandHandler(OwnerTripDetailsPageViewModel context)
            : base(nameof(Vehicle), nameof(OpenPickUpInstructionsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            await Context.NavigationService.NavigateAsync(
                "Trip_OwnerUpComingTrip",
                new NavigationParameters
                {
                    { "VehicleCode", Context.VehicleDetails.VehicleCode },
                    { "Booking", Context.SelectedBooking }
                });
            // Hidden only after NavigateAsync has completed, so the indicator covers the whole
            // navigation.
            Context.HideLoading();
        }
    }
}
