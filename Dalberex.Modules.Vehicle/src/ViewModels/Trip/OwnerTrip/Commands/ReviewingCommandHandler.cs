/*
 * Files the owner's accident report and then ends the trip from the accident report viewing page.
 * After filing, a dialog names the vehicle and either the chosen service center, for standard
 * insurance, or the insurance provider. OwnerEndTrip is then called with the prepared EndTrip
 * model, and the app navigates to the drop-off success page flagged as a reported trip. IsValid
 * gates repeat runs and is restored on failure.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.RequestProvider;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AccidentFlow;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;

internal sealed class ReviewingCommandHandler : BaseCommandHandler<OwnerViewingAccidentReportViewModel>
{
    /// <summary>
    /// Set only after ReportTripAccident returns, and kept for the life of this handler instance.
    /// </summary>
    private bool _accidentReported;

    internal ReviewingCommandHandler(OwnerViewingAccidentReportViewModel context) : base("Vehicle", nameof(ReviewingCommandHandler), context)
    {
    }

    protected override async Task DoHandle()
    {
        Context.ShowLoading();
        try
        {
            // Clearing IsValid makes DoValidate return false while this run is in progress.
            Context.IsValid = false;
            if (!_accidentReported)
            {
                var accidentReportResponse = await Context.AccidentService.ReportTripAccident(Context.ReportAccident);
                _accidentReported = true;
            }

            await PageDialogService.DisplayAlertAsync(AppResource.damageReported,
                string.Format(
                    AppResource.damageReportMessage,
                    Context.TripDrivers.VehicleSummary.MakeAndModel,
                    Context.TripDrivers.VehicleSummary.IsStandardInsurance ? Context.ServiceCenters?.Name : Context.TripDrivers.VehicleSummary.VehicleInsurance.ProviderName),
                Core.FE.XAM.Resources.AppResource.ok);

            // If ending the trip fails after the report was filed, the report stays filed and
            // IsValid is restored, so a retry only ends the trip.
            var endTripResponse = await Context.TripService.OwnerEndTrip(Context.EndTrip);

            // Stored under the same "OwnerTripDetails" key that the other owner trip handlers use.
            Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", Context.TripDrivers);
            await NavigationService.NavigateAsync("/NavigationPage/Trip_DropOffSuccessful", new NavigationParameters { { nameof(AccidentFlow.NavigationParams.ReportedTrip), true } });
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
        return Context.IsValid;
    }
}
