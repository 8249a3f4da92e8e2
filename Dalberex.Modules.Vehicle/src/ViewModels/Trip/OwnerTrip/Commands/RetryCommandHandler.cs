/*
 * Lets the owner ask for the inspection to be redone after a confirmation dialog. On OK it calls
 * OwnerRetryInspection with the trip code and stores the trip details and the upcoming-trip browse
 * mode in the StateManager singleton. It then navigates to the owner trip details page as a new
 * stack, in the same way as the reject path. On cancel it only hides the loading indicator.
 */
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Extensions;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.RequestProvider;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Modules.Identity.Extensions;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Vehicle.Converters;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;

public sealed class RetryCommandHandler : BaseCommandHandler<OwnerStartTripPageViewModel>
{
    public RetryCommandHandler(OwnerStartTripPageViewModel context) : base("Vehicle", nameof(RetryCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();

        // The dialog returns true for OK and false for cancel.
        var shouldReject = await Context.PageDialogService.DisplayAlertAsync(null, AppResource.retryInspectionMessage, AppResource.ok, AppResource.cancel);

        if (shouldReject)
        {
            await Context.TripService.OwnerRetryInspection(Context.OwnerTripDetails.TripCode);

            // The same keys and mode value as in RejectCommandHandler, so the details page opens
            // the same way after either action.
            Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);
            Singleton<StateManager>.Instance.SetItem("BrowseVehicleDetailsMode", BrowseVehicleDetailsMode.ViewOwnerUpComingTrip);

            await NavigationService.NavigateAsync("/NavigationPage/Trip_OwnerTripDetails");
        }
        
        Context.HideLoading();
    }
}
