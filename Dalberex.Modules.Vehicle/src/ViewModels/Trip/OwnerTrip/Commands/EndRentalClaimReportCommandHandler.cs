/*
 * Validates the owner's end-of-trip claim form and, if it passes, packs the inspection into models
 * and moves into the accident flow. DoValidate checks mileage against the trip's starting
 * odometer, the six vehicle photos and fuel level. When an issue group is selected, it also
 * requires each non-deleted interior or exterior issue entry to have both text and an image.
 * DoHandle then builds a TripInspections list and a StartTrip snapshot, stores them and the report
 * in the StateManager singleton, and passes the same objects as navigation parameters. The next
 * page depends on whether the vehicle has standard insurance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.ViewModels.AccidentFlow;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Core.FE.XAM.Commands;
using Core.FE.XAM.CustomItems;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.RequestProvider;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels;
using Core.FE.XAM.ViewModels.Observable;
using Prism.Navigation;
using Segment;
using Segment.Model;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Common.Settings;
using Dalberex.Modules.Vehicle.Converters;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Validations;
using Dalberex.Common.Helpers;
using Core.FE.XAM.Validations.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;

internal class EndRentalClaimReportCommandHandler : BaseCommandHandler<OwnerEndTripPageViewModel>
{
    public EndRentalClaimReportCommandHandler(OwnerEndTripPageViewModel context) : base("Vehicle", nameof(EndRentalClaimReportCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();
        try
        {
            // IsValid is part of DoValidate's result, so clearing it makes validation fail while
            // this submission runs; the catch sets it back so the owner can try again.
            Context.IsValid = false;

            // The five exterior photo responses, in the order back, front, right, left, roof; the
            // dashboard photo is not in this list. The list is stored under the "Image" key below.
            var images = new List<Image?>
            {
                Context.BackIssueImageResponse,
                Context.FrontIssueImageResponse,
                Context.RightIssueImageResponse,
                Context.LeftIssueImageResponse,
                Context.RoofIssueImageResponse
            };

            // The trip code is copied onto the report before ToAccidentReport runs further down,
            // so the converted report carries it.
            Context.ReportTripAccident.TripCode = Context.OwnerTripDetails.TripCode;

            var tripInspection = new List<TripInspections>();
            // Each true flag in SelectedInteriorIssue appends the non-deleted interior issues that
            // have an image path; entries without an image are skipped. Each entry holds the issue
            // text and the uploaded image's code and URL, tagged with the Interior view.
            for (var j = 0; j < Context.SelectedInteriorIssue.Count; j++)
            {
                if (Context.SelectedInteriorIssue[j])
                {
                    foreach (var item in Context.InteriorInspectionIssues.Where(a => !a.MarkedAsDeleted))
                    {
                        if (item.ImageSourcePath.Value != null)
                            tripInspection.Add(new TripInspections
                            {
                                VehicleView = (int)VehicleView.Interior,
                                Description = item.BodyValidatableObject.Value,
                                ImageCode = item.MediaFile.Image.ImageCode,
                                ImageUrl = item.MediaFile.Image.Url
                            });
                    }
                }
            }

            // Same pass for exterior issues, tagged with the Exterior view; a null
            // ExteriorInspectionIssues collection adds nothing.
            for (var j = 0; j < Context.SelectedExteriorIssue.Count; j++)
            {
                if (Context.SelectedExteriorIssue[j])
                    if (Context.ExteriorInspectionIssues != null)
                    {
                        foreach (var item in Context.ExteriorInspectionIssues.Where(a => !a.MarkedAsDeleted))
                        {
                            if (item.ImageSourcePath.Value != null)
                                tripInspection.Add(new TripInspections
                                {
                                    VehicleView = (int)VehicleView.Exterior,
                                    Description = item.BodyValidatableObject.Value,
                                    ImageCode = item.MediaFile.Image.ImageCode,
                                    ImageUrl = item.MediaFile.Image.Url
                                });
                        }
                    }
            }

            // Turns the mileage into invariant digits before parsing. If parsing fails,
            // odometerValue is 0 and that 0 is sent as the odometer.
            int.TryParse(NumbersHandler.ConvertToInvariantCulture(Context.Mileage.Value), out var odometerValue);

            // Snapshot of the drop-off state. AllAccessoriesAvailable takes the first accessory
            // flag, which is false when that list is empty; the image codes come from the six
            // uploaded photo responses.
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

            // Inspections are attached before ToAccidentReport below, so the converted report
            // includes them.
            Context.ReportTripAccident.AccidentInspections = tripInspection;
            // Readers of StateManager must use these exact string keys; the same keys are written
            // by the other owner trip handlers.
            Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.OwnerTripDetails);
            Singleton<StateManager>.Instance.SetItem("ReportTripAccident", Context.ReportTripAccident);
            Singleton<StateManager>.Instance.SetItem("DriverStartTrip", driverStartTrip);
            Singleton<StateManager>.Instance.SetItem("Image", images);

            var accidentReport = Context.ReportTripAccident.ToAccidentReport();

            // With standard insurance the owner picks a repair center next; otherwise the review
            // page opens. Both routes get the same parameters, with service center and branch
            // passed as null.
            if (Context.VehicleDetails.IsStandardInsurance)
            {
                await NavigationService.NavigateAsync("Accident_RepairCenters",
                    new NavigationParameters
                    {
                        { nameof(NavigationParams.TripDetails), Context.OwnerTripDetails },
                        { nameof(NavigationParams.VehicleDetails), Context.VehicleDetails },
                        { nameof(NavigationParams.StartTripModel), driverStartTrip },
                        { nameof(NavigationParams.ReportTripAccidentModel), Context.ReportTripAccident },
                        { nameof(NavigationParams.TripAccidentReport), accidentReport },
                        { nameof(NavigationParams.SelectedServiceCenter), null },
                        { nameof(NavigationParams.SelectedServiceCenterBranch), null },
                    });
            }
            else
            {
                await NavigationService.NavigateAsync("Accident_OwnerReviewingReport",
                    new NavigationParameters
                    {
                        { nameof(NavigationParams.TripDetails), Context.OwnerTripDetails },
                        { nameof(NavigationParams.VehicleDetails), Context.VehicleDetails },
                        { nameof(NavigationParams.StartTripModel), driverStartTrip },
                        { nameof(NavigationParams.ReportTripAccidentModel), Context.ReportTripAccident },
                        { nameof(NavigationParams.TripAccidentReport), accidentReport },
                        { nameof(NavigationParams.SelectedServiceCenter), null },
                        { nameof(NavigationParams.SelectedServiceCenterBranch), null },
                    });
            }
        }
        catch (Exception ex)
        {
            // Restores IsValid so the command can be run again after a failure.
            Context.IsValid = true;
            Core.FE.XAM.Utilities.ExceptionsHandler.Handle(ex, NavigationService, PageDialogService);
        }
        finally
        {
            // Runs on every path, including a failed navigation, so the loading indicator never
            // stays on.
            Context.HideLoading();
        }
    }

    /// <summary>
    /// Every field check runs before the results are combined, so each field shows its own error
    /// instead of stopping at the first failure.
    /// </summary>
    protected override bool DoValidate()
    {
        var isInteriorIssueValid = true;
        var isExteriorIssueValid = true;

        // A failed parse leaves 0, which fails the comparison below whenever OdometerAtStart is
        // above 0.
        int.TryParse(NumbersHandler.ConvertToInvariantCulture(Context.Mileage.Value), out var odometerValue);

        bool validMileage;
        // Only a null value or a reading at least equal to the start odometer reaches the field's
        // own validation. With a start of 12000, an entry of 12000 passes the comparison, while
        // 11950 shows the alert and marks mileage invalid.
        if (Context.Mileage?.Value is null || odometerValue >= Context.OwnerTripDetails.OdometerAtStart)
            validMileage = Context.Mileage.Validate();
        else
        {
            Context.PageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.mileageNeedsToBeEqualOrBiggerThanPreviousMileage, Core.FE.XAM.Resources.AppResource.ok);
            validMileage = false;
        }

        var accessoryIssue = Context.AccessoryIssues.Validate();
        var front = Context.FrontImagePath.Validate();
        var rear = Context.BackImagePath.Validate();
        var roof = Context.RoofImagePath.Validate();
        var dash = Context.DashboardImagePath.Validate();
        var right = Context.RightImagePath.Validate();
        var left = Context.LeftImagePath.Validate();
        var validFuelLevel = Context.FuelLevel.Validate();

        // Only the first flag of each selection list decides whether that group is checked. The
        // validation commands on the context are reassigned for each entry, so after the loop they
        // refer to the last one.
        if (Context.SelectedExteriorIssue.FirstOrDefault())
        {
            foreach (var item in Context.ExteriorInspectionIssues.Where(a => !a.MarkedAsDeleted))
            {
                Context.ValidateExteriorImageCommand = new RequiredValidationCommand<string>(item.ImageSourcePath, AppResource.image);
                Context.ValidateExteriorIssueCommand = new RequiredValidationCommand<string>(item.BodyValidatableObject, AppResource.field);

                var isValidContent = item.BodyValidatableObject.Validate();
                var isValidImage = item.ImageSourcePath.Validate();

                // Both Validate calls run for every entry even after one fails, so each entry
                // shows its own errors.
                isExteriorIssueValid = isExteriorIssueValid && isValidContent && isValidImage;
            }
        }
        else if (!Context.SelectedExteriorIssue.FirstOrDefault() && !Context.SelectedInteriorIssue.FirstOrDefault())
        {
            // With neither group selected, both results are forced false and the owner is told
            // that at least one issue is needed.
            isExteriorIssueValid = false;
            isInteriorIssueValid = false;
            Context.PageDialogService.DisplayAlertAsync(null, AppResource.youHaveToUploadAtLeasetOneIssue, Core.FE.XAM.Resources.AppResource.ok);
        }

        // This check is independent of the branch above, so interior entries are validated whether
        // or not exterior issues are selected.
        if (Context.SelectedInteriorIssue.FirstOrDefault())
        {
            foreach (var item in Context.InteriorInspectionIssues.Where(a => !a.MarkedAsDeleted))
            {
                Context.ValidateInteriorImageCommand = new RequiredValidationCommand<string>(item.ImageSourcePath, AppResource.image);
                Context.ValidateInteriorIssueCommand = new RequiredValidationCommand<string>(item.BodyValidatableObject, AppResource.field);

                var isValidContent = item.BodyValidatableObject.Validate();
                var isValidImage = item.ImageSourcePath.Validate();

                isInteriorIssueValid = isInteriorIssueValid && isValidContent && isValidImage;
            }
        }

        // Includes Context.IsValid, so validation fails while DoHandle has it cleared.
        return isInteriorIssueValid && isExteriorIssueValid && roof && dash && Context.IsValid &&
               front && rear && right && left && validFuelLevel && validMileage;
    }
}
