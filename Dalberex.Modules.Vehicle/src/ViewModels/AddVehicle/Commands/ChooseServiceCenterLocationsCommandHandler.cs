/*
 * Moves from an insurance information page to its next step, choosing the target by the concrete
 * view model type. If state holds CARNOTLISTED as true, it skips ahead to the submission-success
 * page. Otherwise the Elmelia page leads to repair locations and the own-insurance page leads to
 * adding a policy. Each target receives the source page's form mode, mapped onto its own mode
 * enum, together with the vehicle.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Logging;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Services;
using Dalberex.Modules.Vehicle.Utilities;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class ChooseServiceCenterLocationsCommandHandler : BaseCommandHandler<PageViewModel>
    {
        public ChooseServiceCenterLocationsCommandHandler(PageViewModel context) : base(nameof(Vehicle), nameof(ChooseServiceCenterLocationsCommandHandler), context) { }

        protected override async Task DoHandle()
        {
            // The as cast yields null when the item is missing or is not a bool, and the check
            // below treats null like false.
            var notAvailableInInsuranceCompany =
                 StateManager.Instance.GetItem("CARNOTLISTED") as bool?;

            if (notAvailableInInsuranceCompany.HasValue && notAvailableInInsuranceCompany.Value)
            {
                // This returns before ShowLoading is called, so there is no indicator to hide on
                // this path.
                await NavigationService.NavigateAsync("Vehicle_AddVehicleSubmissionSuccessful");
                return;
            }

            Context.ShowLoading(null);

            var parameters = new NavigationParameters();
            string path = null;
            switch (Context)
            {
                case ElmeliaInsuranceInformationPageViewModel viewModel:
                    path = "Vehicle_RepairLocations";
                    // Modes map one to one by name, so for example Edit becomes
                    // RepairLocationsPageMode.Edit; any other value throws
                    // ArgumentOutOfRangeException.
                    parameters.Add("RepairLocationsPageMode", viewModel.FormMode switch
                    {
                        ElmeliaInsuranceInformationPageMode.None => RepairLocationsPageMode.None,
                        ElmeliaInsuranceInformationPageMode.New => RepairLocationsPageMode.New,
                        ElmeliaInsuranceInformationPageMode.Edit => RepairLocationsPageMode.Edit,
                        _ => throw new ArgumentOutOfRangeException()
                    });
                    parameters.Add("Vehicle", viewModel.Vehicle);
                    break;
                case OwnInsuranceInformationPageViewModel viewModel:
                    path = "Vehicle_AddInsurancePolicy";
                    parameters.Add("AddInsurancePolicyPageMode", viewModel.FormMode switch
                    {
                        OwnInsuranceInformationPageMode.None => AddInsurancePolicyPageMode.None,
                        OwnInsuranceInformationPageMode.New => AddInsurancePolicyPageMode.New,
                        OwnInsuranceInformationPageMode.Edit => AddInsurancePolicyPageMode.Edit,
                        _ => throw new ArgumentOutOfRangeException()
                    });
                    parameters.Add("Vehicle", viewModel.Vehicle);
                    break;

            }

            // A view model of any other type leaves path null, so no navigation happens and the
            // indicator is simply hidden.
            if (!string.IsNullOrWhiteSpace(path))
            {
                await NavigationService.NavigateAsync(path, parameters);
            }

            Context.HideLoading();
        }
    }
}
