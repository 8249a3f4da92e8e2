/*
 * Handles the owner's ordinary end-of-trip submission. DoValidate checks the six vehicle photos,
 * fuel level and mileage against the trip's starting odometer. DoHandle asks the owner to confirm,
 * builds a StartTrip snapshot of the drop-off state and stores it with the trip details in the
 * StateManager singleton. It then calls OwnerEndTrip on the trip service and navigates to the
 * drop-off success page. IsValid is cleared while a submission runs and restored when the owner
 * backs out or the call fails.
 */
using Core.FE.XAM.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.RequestProvider;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels;
using Core.FE.XAM.ViewModels.Observable;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Vehicle.Converters;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AccidentFlow;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Prism.Navigation;
using Segment;
using Segment.Model;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;

internal class EndTripCommandHandler : BaseCommandHandler<OwnerEndTripPageViewModel>
{
    public EndTripCommandHandler(OwnerEndTripPageViewModel context) : base("Vehicle", nameof(EndTripCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();
        try
        {
            // Clearing IsValid stops a repeat submission. It is restored in the catch and when the
            // owner picks "back".
            Context.IsValid = false;

            // The dialog returns true for confirm and false for back.
            var isDropOff = await Context.PageDialogService.DisplayAlertAsync(null, AppResource.endTripMessage, AppResource.confirm, AppResource.back);
            if (isDropOff)
            {
                // If parsing fails, odometerValue is 0. DoValidate checks the mileage before
                // this runs.
                int.TryParse(NumbersHandler.ConvertToInvariantCulture(Context.Mileage.Value), out var odometerValue);

                // Same snapshot shape as in the claim report path: fuel code, first accessory flag
                // (false if the list is empty), parsed odometer and the six photo image codes.
                var driverStartTrip = new StartTrip
                {
                    FuelTankLevel = Context.SelectedGasLevel.Code,
                    AllAccessoriesAvailable = Context.SelectedAccessoryIssue.FirstOrDefault(),
                    Odometer = odometerValue,
                    TripCode = Context.OwnerTripDetails.TripCode,
                    DashboardImageCode = Context.DashboardIssueImageResponse.ImageCode,
                    VehicleBackImageCode = Context.BackIssueImageResponse.ImageCode,
                    VehicleFrontImageCode = Context.FrontIssueImageResponse.ImageCode,
                    VehicleRightImageCode = Context.RightIssueImageResponse.ImageCode,
                    VehicleLeftImageCode = Context.LeftIssueImageResponse.ImageCode,
                    VehicleRoofImageCode = Context.RoofIssueImageResponse.ImageCode
                };

                // Both items are stored before the service call, so they are in place even if
                // ending the trip throws.
                Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);
                Singleton<StateManager>.Instance.SetItem("DriverStartTrip", driverStartTrip);

                var isExtended = Context.OwnerTripDetails.IsExtended();

                // If this call throws, navigation is skipped and the catch restores IsValid and
                // passes the exception to ExceptionsHandler.
                var response = isExtended ? await Context.TripService.OwnerEndTrip(driverStartTrip) : await Context.TripService.OwnerEndTrip(driverStartTrip);

                // The leading slash makes this an absolute Prism navigation that replaces the page
                // stack; the trip details go along as a parameter.
                await NavigationService.NavigateAsync("/NavigationPage/Trip_DropOffSuccessful", new NavigationParameters { { "TripDetails", Context.OwnerTripDetails } });
            }
            else
            {
                Context.IsValid = true;
            }
        }
        catch (Exception ex)
        {
            Context.IsValid = true;
            Core.FE.XAM.Utilities.ExceptionsHandler.Handle(ex, NavigationService, PageDialogService);
        }
        finally
        {
            Context.HideLoading();
        }
    }

    protected override bool DoValidate()
    {
        Context.ExteriorImagePath.Validate();
        Context.InteriorImagePath.Validate();

        Context.AccessoryIssues.Validate();

        // Each check is stored before the results are combined, so every field shows its own
        // error.
        var front = Context.FrontImagePath.Validate();
        var rear = Context.BackImagePath.Validate();
        var right = Context.RightImagePath.Validate();
        var left = Context.LeftImagePath.Validate();
        var validFuelLevel = Context.FuelLevel.Validate();
        var dash = Context.DashboardImagePath.Validate();
        var roof = Context.RoofImagePath.Validate();

        int.TryParse(NumbersHandler.ConvertToInvariantCulture(Context.Mileage.Value), out var odometerValue);

        bool validMileage;
        // Mileage passes only when it is null, so the field's own required check decides, or when
        // it is at least OdometerAtStart. With a start of 8000, an entry of 7990 shows the alert,
        // and an unparsable entry becomes 0 and fails in the same way.
        if (Context.Mileage?.Value is null || odometerValue >= Context.OwnerTripDetails.OdometerAtStart)
            validMileage = Context.Mileage.Validate();
        else
        {
            Context.PageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.mileageNeedsToBeEqualOrBiggerThanPreviousMileage, Core.FE.XAM.Resources.AppResource.ok);
            validMileage = false;
        }

        // Context.IsValid is included so the command cannot run again while a submission has it
        // cleared.
        return roof && dash &&
               front && rear && right && left && validFuelLevel && Context.IsValid && validMileage;
    }
}
