/*
 * Collects the service-center codes the user ticked among dealers, sub-dealers and workshops. It
 * saves them for the vehicle through AccidentService, then leaves the page in a way that depends
 * on FormMode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class UpdateVehicleBranchesCommandHandler : BaseCommandHandler<RepairLocationsPageViewModel>
    {
        public UpdateVehicleBranchesCommandHandler(RepairLocationsPageViewModel context) : base(nameof(Vehicle), nameof(UpdateVehicleBranchesCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // Each Selected list holds flags matched by index to its item list, and its Count
            // drives the loop. For example, SelectedDealers [true, false, true] adds the codes of
            // Dealers[0] and Dealers[2]. Codes are appended dealers first, then sub-dealers, then
            // workshops.
            var userSelectedServiceCenters = new List<string>();
            for (int i = 0; i < Context.SelectedDealers.Count; i++)
            {
                if (Context.SelectedDealers[i])
                    userSelectedServiceCenters.Add(Context.Dealers[i].ServiceCenterCode);
            }

            for (int i = 0; i < Context.SelectedSubDealers.Count; i++)
            {
                if (Context.SelectedSubDealers[i])
                    userSelectedServiceCenters.Add(Context.SubDealers[i].ServiceCenterCode);
            }

            for (int i = 0; i < Context.SelectedWorkshops.Count; i++)
            {
                if (Context.SelectedWorkshops[i])
                    userSelectedServiceCenters.Add(Context.Workshops[i].ServiceCenterCode);
            }

            // Needs one or more codes across dealers, sub-dealers and workshops combined. With
            // none, only the alert is shown and nothing is saved or navigated.
            if (userSelectedServiceCenters.Count < 1)
            {
                await Context.PageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.mustSelectOneBranch, AppResource.ok);
            }
            else
            {
                await Context.AccidentService.UpdateVehicleServiceCenters(Context.VehicleCode, userSelectedServiceCenters);

                // A FormMode outside these three cases saves the codes but neither alerts nor
                // navigates.
                switch (Context.FormMode)
                {
                    case RepairLocationsPageMode.Edit:
                        await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                        // Edit shows the success alert, then navigates three levels back with a
                        // relative URI.
                        await Context.NavigationService.NavigateAsync("../../../");
                        break;

                    case RepairLocationsPageMode.New:
                        // New opens the success page with VehicleDetails under the "Vehicle" key,
                        // without an alert.
                        await Context.NavigationService.NavigateAsync("Vehicle_AddVehicleSubmissionSuccessful", new NavigationParameters { { "Vehicle", Context.VehicleDetails } });
                        break;

                    case RepairLocationsPageMode.Accident:
                        // Accident returns to the previous page only.
                        await Context.NavigationService.GoBackAsync();
                        break;
                }
            }

            // Reached after both the alert branch and the save branch.
            Context.HideLoading();
        }
    }
}
