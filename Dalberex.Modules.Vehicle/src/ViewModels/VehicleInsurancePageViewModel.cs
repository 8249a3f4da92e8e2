/*
 * View model for the vehicle insurance step. It shows the sum insured formatted with the current
 * country's currency and a one-entry agreement list. When editing, it also shows the vehicle's
 * service centers fetched from AccidentService. The constructor seeds the vehicle, trip
 * preferences and schedule from StateManager. A new navigation loads display data and sets the
 * cost, edit and deduction flags. GoNext and OpenCarRepairPageCommand both open the
 * repair-locations page with the vehicle, in New and Edit mode respectively.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Infrastructure;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Helper;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using DynamicData;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class VehicleInsurancePageViewModel : PageViewModel
    {
        public readonly IVehicleService VehicleService;
        public readonly AccidentService AccidentService;

        #region -- Public Properties --

        private MyVehicle _vehicleDetails;
        private ObservableCollection<ServiceCenters> _selectedBranches;
        private int _selectedInsuranceTypeIndex;
        private bool _isCostVisible;
        private bool _isUserEditing;
        private bool _showDeductionDetails;
        private string _insuranceCost;
        private ObservableCollection<BaseLookup> _insuranceTypeList;
        private ObservableCollection<bool> _agreeSelected;
        private string _sumInsurance;
        private string _currency;

        public MyVehicle VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }

        public bool IsUserEditing
        {
            get => _isUserEditing;
            set => SetProperty(ref _isUserEditing, value);
        }

        public bool IsCostVisible
        {
            get => _isCostVisible;
            set => SetProperty(ref _isCostVisible, value);
        }

        public ObservableCollection<BaseLookup> InsuranceTypeList
        {
            get => _insuranceTypeList;
            set => SetProperty(ref _insuranceTypeList, value);
        }

        public ObservableCollection<bool> AgreeSelected
        {
            get => _agreeSelected;
            set => SetProperty(ref _agreeSelected, value);
        }

        /// <summary>
        /// Every assignment, including the -1 that LoadData sets, also turns IsCostVisible on.
        /// </summary>
        public int SelectedInsuranceTypeIndex
        {
            get => _selectedInsuranceTypeIndex;
            set
            {
                IsCostVisible = true;
                SetProperty(ref _selectedInsuranceTypeIndex, value);
            }
        }

        public bool ShowDeductionDetails
        {
            get => _showDeductionDetails;
            set => SetProperty(ref _showDeductionDetails, value);
        }

        public string InsuranceCost
        {
            get => _insuranceCost;
            set => SetProperty(ref _insuranceCost, value);
        }

        public ObservableCollection<ServiceCenters> SelectedBranches
        {
            get => _selectedBranches;
            set => SetProperty(ref _selectedBranches, value);
        }

        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        public string SumInsurance
        {
            get => _sumInsurance;
            set => SetProperty(ref _sumInsurance, value);
        }

        #endregion

        #region -- Commands --

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// Starts the repair-locations page in New mode and passes the current vehicle details
        /// under "Vehicle".
        /// </summary>
        public DelegateCommand GoNext => new DelegateCommand(async () => await
            NavigationService.NavigateAsync("Vehicle_RepairLocations", new NavigationParameters
            {
                {"RepairLocationsPageMode",  AddVehicle.RepairLocationsPageMode.New},
                {"Vehicle" , VehicleDetails}
            }));

        public DelegateCommand BrowseLinkCommand => new NavigationCommandHandler(NavigationService)
            .OpenPage("Dalberex_InsurancePolicy");

        /// <summary>
        /// The agreement handler receives this view model and works on its AgreeSelected
        /// collection.
        /// </summary>
        public DelegateCommand AgreeSelectedCommand => new AddVehicle.Commands.AgreeOnIxnezoCommandHandler(this)
            .Subscribe();

        public DelegateCommand OpenMoreInsuranceInfoCommand => new NavigationCommandHandler(NavigationService)
            .OpenPage("Dalberex_Insurance");

        /// <summary>
        /// Same target page as GoNext but in Edit mode, with the loading indicator shown for the
        /// duration of the navigation.
        /// </summary>
        public DelegateCommand OpenCarRepairPageCommand => new DelegateCommand(async () =>
        {
            ShowLoading();

            await NavigationService.NavigateAsync("Vehicle_RepairLocations", new NavigationParameters
            {
                {"RepairLocationsPageMode",  AddVehicle.RepairLocationsPageMode.Edit},
                {"Vehicle" , VehicleDetails}
            });

            HideLoading();
        });

        #endregion

        /// <summary>
        /// Filled from StateManager in the constructor. These public fields raise no change
        /// notification.
        /// </summary>
        public TripPreferences TripPreferences;
        public AddSchedule AddSchedule;
        public bool isCarFirstPublished;

        #region -- Constructors --

        public VehicleInsurancePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            AccidentService accidentService, IVehicleService vehicleService)
            : base(navigationService, pageDialogService)
        {
            // Backing fields are set directly, so no notifications fire during construction.
            // AgreeSelected starts with a single true entry.
            _isCostVisible = true;
            _isUserEditing = true;
            _insuranceTypeList = new ObservableCollection<BaseLookup>();
            _agreeSelected = new ObservableCollection<bool>
            {
                true
            };

            VehicleService = vehicleService;
            AccidentService = accidentService;

            VehicleDetails = StateManager.Instance.GetItem(AppConstants.MyVehicle) as MyVehicle ?? new MyVehicle();
            TripPreferences = StateManager.Instance.GetItem(AppConstants.TripPreferences) as TripPreferences ?? new TripPreferences();
            AddSchedule = StateManager.Instance.GetItem(AppConstants.AddSchedule) as AddSchedule ?? new AddSchedule();
        }

        #endregion

        #region -- Overrides --

        async private Task LoadData()
        {
            // The type list holds one entry, the agreement text with value "0".
            InsuranceTypeList = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(AppResource.agreeTo, "0")
            };
            // With no country in StateManager, Currency stays null and the format receives null
            // for it.
            var currentCountry = StateManager.Instance.GetItem(AppConstants.Country) as Common.Models.Address.Country;
            Currency = currentCountry?.CurrencyName;

            SelectedInsuranceTypeIndex = -1;
            var sumInsurance = Convert.ToDouble(VehicleDetails.VehicleSumInsured);
            // The sum insured is formatted with currencyBalanceFormat and then passed to
            // NumbersHandler.ConvertToCurrentCulture for display.
            SumInsurance = NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat,Currency, sumInsurance));

        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            if (navigationMode == NavigationMode.New)
            {
                // LoadData must run before the flags below. Its index assignment switches
                // IsCostVisible on, and the next lines switch it off again.
                await LoadData();
                IsUserEditing = parameters.ContainsKey(AppConstants.EditMyVehicleMenuPageViewModel);
                IsCostVisible = false;
                // IsCostVisible was just set to false, so this equals IsUserEditing. The deduction
                // details show only when the edit-menu key was passed.
                ShowDeductionDetails = IsCostVisible || IsUserEditing;
            }

            // This check sits outside the New branch, so on a back navigation the previous
            // IsUserEditing value decides whether the service centers are fetched again.
            if (IsUserEditing)
            {
                var branches = await AccidentService.GetVehicleServiceCenters(VehicleDetails.VehicleCode);
                SelectedBranches = new ObservableCollection<ServiceCenters>(branches.Data);
            }

            HideLoading();
        }

        #endregion
    }
}
