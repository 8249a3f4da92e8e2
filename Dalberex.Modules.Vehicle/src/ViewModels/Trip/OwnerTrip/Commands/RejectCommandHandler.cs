/*
 * Lets the owner reject a driver's inspection after a confirmation dialog. On OK it calls
 * OwnerRejectInspection with the trip code and stores the trip details and the upcoming-trip
 * browse mode in the StateManager singleton. It then navigates to the owner trip details page as a
 * new stack. On cancel it only hides the loading indicator.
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

public sealed class RejectCommandHandler : BaseCommandHandler<OwnerStartTripPageViewModel>
{
    public RejectCommandHandler(OwnerStartTripPageViewModel context) : base("Vehicle", nameof(RejectCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();

        // The dialog returns true for OK and false for cancel.
        var shouldReject = await Context.PageDialogService.DisplayAlertAsync(null, AppResource.rejectInspectionMessage, AppResource.ok, AppResource.cancel);

        if (shouldReject)
        {
            await Context.TripService.OwnerRejectInspection(Context.OwnerTripDetails.TripCode);

            // Written only after the service call returns, so a rejection that throws leaves the
            // stored state unchanged.
            Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);
            Singleton<StateManager>.Instance.SetItem("BrowseVehicleDetailsMode", BrowseVehicleDetailsMode.ViewOwnerUpComingTrip);

            // Absolute path, so the trip details page replaces the current stack and reads its
            // data from the keys just set.
            await NavigationService.NavigateAsync("/NavigationPage/Trip_OwnerTripDetails");
        }

        Context.HideLoading();
    }
}
