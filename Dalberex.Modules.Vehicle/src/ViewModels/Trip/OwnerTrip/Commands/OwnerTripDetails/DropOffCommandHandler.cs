/*
 * Moves from the owner's trip details to the drop-off instructions page. It hands over the current
 * vehicle and trip details twice: through the shared StateManager singleton and as navigation
 * parameters.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Constants;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails
{
    internal sealed class DropOffCommandHandler : BaseCommandHandler<OwnerTripDetailsPageViewModel>
    {
        public DropOffCommandHandler(OwnerTripDetailsPageViewModel context)
            : base(nameof(Vehicle), nameof(DropOffCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // Both items are stored under fixed keys before navigation starts, and the same
            // objects also travel in the parameters below, so the target can read them either way.
            Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("BrowseVehicleDetails", Context.VehicleDetails);
            Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);
            await Context.NavigationService.NavigateAsync(
                "DropOffInstructions",
                new NavigationParameters
                {
                    { "TripDetails", Context.OwnerTripDetails },
                    { "VehicleDetails", Context.VehicleDetails }
                });
        }
    }
}
