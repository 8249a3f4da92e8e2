/*
 * Handles the rate-driver action on the drop-off success page. If the driver is already rated, it
 * sets the stored tab index to 0 and navigates to the owner home page as a new stack. Otherwise it
 * opens the rating popup with the trip details.
 */
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Extensions;
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Repository;
using Core.FE.XAM.RequestProvider;
using Core.FE.XAM.ViewModels;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.Trips;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;

internal class RateDriverCommandHandler : BaseCommandHandler<CarDropOffSuccessfulPageViewModel>
{
    public RateDriverCommandHandler(CarDropOffSuccessfulPageViewModel context) : base("Vehicle", nameof(RateDriverCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();
        var driverDetails = await Context.IVehicleService.GetDriverData(Context.TripOwners.DriverId);

        if (Context.TripOwners.DriverRated)
        {
            // Stored before navigating, so the home page can read index 0 when it loads.
            Singleton<StateManager>.Instance.SetItem("NavigationTabIndex", 0);
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }
        else
        {
            // The popup is awaited, so the loading indicator stays on until it closes.
            await Context.PopUpService.ShowResultPopUpAsync<bool?>("Rating_Rating", new NavigationParameters { { nameof(OwnerTripDetails), Context.TripOwners } });
        }

        Context.HideLoading();
    }

    protected override bool DoValidate()
    {
        // No input is needed, so the command can always run.
        return true;
    }
}
