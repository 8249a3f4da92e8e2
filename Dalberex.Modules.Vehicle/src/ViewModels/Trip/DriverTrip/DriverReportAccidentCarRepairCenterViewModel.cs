/*
 * Lets the user pick a repair center branch for an accident report. The choice comes either from
 * the vehicle's own service centers or from all centers for its make and year. OnNavigation loads
 * both lists and keeps the incoming parameters. SubmitAsync then reads the active tab's selection
 * and either forwards everything to the owner review page or sends the report itself and goes back
 * to the ongoing trip. SubmitAsync relies on _parameters having been set by an earlier New
 * navigation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class DriverReportAccidentCarRepairCenterViewModel : PageViewModel
    {
        private readonly IAccidentService _accidentService;
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// There are two lists, each with its own selected center and branch pair. SelectedTabIndex
        /// decides which pair SubmitAsync uses.
        /// </summary>
        private List<ServiceCenters> _allServiceCenters;
        private List<ServiceCenters> _availableServiceCenters;
        private ServiceCenters _selectedAllServiceCenter;
        private ServiceCenterBranches _selectedAllServiceCenterBranch;
        private ServiceCenters _selectedAvailableServiceCenter;
        private ServiceCenterBranches _selectedAvailableServiceCenterBranch;
        private int _selectedTabIndex;
        private UserRole _userRole;
        /// <summary>
        /// Holds the parameters from the New navigation, so SubmitAsync can forward them or read
        /// the report model from them.
        /// </summary>
        private INavigationParameters _parameters;

        public DriverReportAccidentCarRepairCenterViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IAccidentService accidentService, IUserSettingsManager userSettingsManager)
            : base(navigationService, pageDialogService)
        {
            _accidentService = accidentService;
            _userSettingsManager = userSettingsManager;
        }

        public List<ServiceCenters> AllServiceCenters
        {
            get => _allServiceCenters;
            set => SetProperty(ref _allServiceCenters, value);
        }

        public List<ServiceCenters> AvailableServiceCenters
        {
            get => _availableServiceCenters;
            set => SetProperty(ref _availableServiceCenters, value);
        }

        public ServiceCenters SelectedAllServiceCenter
        {
            get => _selectedAllServiceCenter;
            set => SetProperty(ref _selectedAllServiceCenter, value);
        }

        public ServiceCenterBranches SelectedAllServiceCenterBranch
        {
            get => _selectedAllServiceCenterBranch;
            set => SetProperty(ref _selectedAllServiceCenterBranch, value);
        }

        public ServiceCenters SelectedAvailableServiceCenter
        {
            get => _selectedAvailableServiceCenter;
            set => SetProperty(ref _selectedAvailableServiceCenter, value);
        }

        public ServiceCenterBranches SelectedAvailableServiceCenterBranch
        {
            get => _selectedAvailableServiceCenterBranch;
            set => SetProperty(ref _selectedAvailableServiceCenterBranch, value);
        }

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public UserRole UserRole
        {
            get => _userRole;
            set => SetProperty(ref _userRole, value);
        }

        /// <summary>
        /// A new DelegateCommand is created on every read of this property.
        /// </summary>
        public DelegateCommand NextCommand => new DelegateCommand(async () => await SubmitAsync());

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Going back to this page, or opening it without parameters, keeps the lists and
            // selections already loaded.
            if (mode != NavigationMode.New || parameters == null)
            {
                return;
            }

            _parameters = parameters;
            // The finally block hides the loading indicator even when a settings or service call
            // throws; the exception still propagates.
            ShowLoading();
            try
            {
                UserRole = (await _userSettingsManager.GetSettings()).UserRole;
                // Without VehicleDetails, both lists stay null. A null response also leaves a list
                // null through ?.Data.
                if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicle))
                {
                    AvailableServiceCenters = (await _accidentService.GetVehicleServiceCenters(vehicle.VehicleCode))?.Data;
                    // A vehicle with no Make sends a null make code.
                    AllServiceCenters = (await _accidentService.GetServiceCenters(vehicle.Make?.MakeCode, vehicle.ManufactureYear))?.Data;
                }
            }
            finally
            {
                HideLoading();
            }
        }

        private async Task SubmitAsync()
        {
            // Tab 0 means the vehicle's own centers; any other index means the full list.
            var center = SelectedTabIndex == 0 ? SelectedAvailableServiceCenter : SelectedAllServiceCenter;
            var branch = SelectedTabIndex == 0 ? SelectedAvailableServiceCenterBranch : SelectedAllServiceCenterBranch;
            // Only the branch is required. The center may still be null, and the alert text below
            // allows for that through center?.Name.
            if (branch is null)
            {
                await PageDialogService.DisplayAlertAsync(null, AppResource.selectBranch, Core.FE.XAM.Resources.AppResource.ok);
                return;
            }

            // Review path: every incoming parameter is copied except earlier selections, so each
            // selection key is added only once, with the current values.
            if (_parameters.ContainsKey("TripAccidentReport"))
            {
                var parameters = new NavigationParameters();
                foreach (var parameter in _parameters.Where(pair => pair.Key != "SelectedServiceCenter" && pair.Key != "SelectedServiceCenterBranch"))
                {
                    parameters.Add(parameter.Key, parameter.Value);
                }

                parameters.Add("SelectedServiceCenter", center);
                parameters.Add("SelectedServiceCenterBranch", branch);
                await NavigationService.NavigateAsync("Accident_OwnerReviewingReport", parameters);
                return;
            }

            // If this key is absent as well, the command does nothing.
            if (_parameters.TryGetValue("ReportTripAccidentModel", out ReportTripAccident report))
            {
                ReportResponse reported;
                ShowLoading();
                try
                {
                    // Puts the chosen branch code on the report before it is sent.
                    report.ServiceCenterBranchCode = branch.BranchCode;
                    reported = (await _accidentService.ReportTripAccident(report))?.Data;
                }
                finally
                {
                    HideLoading();
                }

                // Runs once the call returns, even if it returned no data. In that case reported
                // is null and AccidentCode is passed on as null.
                await PageDialogService.DisplayAlertAsync(AppResource.accidentReport, string.Format(AppResource.accidentReportMessage, center?.Name), Core.FE.XAM.Resources.AppResource.ok);
                await NavigationService.GoBackToRouteAsync("OnGoingTripPage", new NavigationParameters { { "AccidentCode", reported?.AccidentCode } });
            }
        }
    }
}
