/*
 * Lets the user pick one of two insurance package choices for a vehicle. The choices are fixed at
 * construction with ids 0 and 1, and the first is preselected. On navigation the view model reads
 * the form mode and vehicle, fetches that vehicle's insurance packages, and attaches the package
 * at index Id to each choice. InsurancePackageSelectedCommand marks only the tapped item as
 * selected and mirrors it into SelectedInsurancePackageType.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class InsurancePackageChoicePageViewModel : PageViewModel
    {
        internal readonly IVehicleService VehicleService;
        private InsurancePackageChoice _selectedInsurancePackageType;

        public InsurancePackageChoicePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IVehicleService vehicleService)
            : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            // Choice 0 starts with IsSelected true, matching the SelectedInsurancePackageType set
            // just below.
            InsurancePackageChoices = new ObservableCollection<InsurancePackageChoice>
            {
                new InsurancePackageChoice { Id = 0, IsSelected = true },
                new InsurancePackageChoice { Id = 1 }
            };
            SelectedInsurancePackageType = InsurancePackageChoices.First();
        }

        public ObservableCollection<InsurancePackageChoice> InsurancePackageChoices { get; }

        public InsurancePackageChoice SelectedInsurancePackageType
        {
            get => _selectedInsurancePackageType;
            set => SetProperty(ref _selectedInsurancePackageType, value);
        }

        public InsurancePackageChoicePageMode FormMode { get; private set; }

        public Models.MyVehicle.MyVehicle Vehicle { get; private set; }

        public bool IsPageSubmitted { get; set; }

        /// <summary>
        /// True when the manufacture year is more than ten years before the current year Y, for
        /// example a car from Y−11. A null vehicle or year makes the lifted comparison false.
        /// </summary>
        public bool IsSubstandard => Vehicle?.ManufactureYear < System.DateTime.Today.Year - 10;

        /// <summary>
        /// Becomes true once any choice has package data with a daily rate above zero.
        /// </summary>
        public bool HasMarketPrice => InsurancePackageChoices.Any(choice => choice.Data?.DailyRate > 0);

        /// <summary>
        /// True only when shared state holds the boxed boolean true under this key; any other value
        /// or no value gives false.
        /// </summary>
        public bool CarNotListed => Singleton<StateManager>.Instance.GetItem("CARNOTLISTED") is true;

        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand NextStepCommand => new InsurancePackageChoiceNextStepCommandHandler(this).Subscribe();

        public DelegateCommand<InsurancePackageChoice> InsurancePackageSelectedCommand => new DelegateCommand<InsurancePackageChoice>(choice =>
        {
            foreach (var item in InsurancePackageChoices)
            {
                // Compares by reference, so only the tapped instance stays selected. A null
                // argument clears every selection.
                item.IsSelected = item == choice;
            }

            SelectedInsurancePackageType = choice;
        });

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            if (parameters == null)
            {
                return;
            }

            // A missing key leaves FormMode unchanged.
            if (parameters.TryGetValue("InsurancePackageChoicePageMode", out InsurancePackageChoicePageMode formMode))
            {
                FormMode = formMode;
            }

            if (parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle vehicle))
            {
                Vehicle = vehicle;
                // Raised by hand because IsSubstandard is computed from Vehicle, whose private
                // setter does not notify.
                RaisePropertyChanged(nameof(IsSubstandard));
                var packages = await VehicleService.GetInsurancePackages(vehicle?.VehicleCode);
                // Only choices whose Id is a valid index into the returned list get data. A null
                // response or null data makes the comparison false, so none are filled.
                foreach (var choice in InsurancePackageChoices.Where(choice => choice.Id < packages?.Data?.Count))
                {
                    choice.Data = packages.Data[choice.Id];
                }

                // Raised after the loop so the view re-reads the flag once all package data is
                // attached.
                RaisePropertyChanged(nameof(HasMarketPrice));
            }
        }
    }

    /// <summary>
    /// Bindable item for one choice. Data and IsSelected notify, so the list updates in place when
    /// packages load or the selection changes.
    /// </summary>
    public sealed class InsurancePackageChoice : Prism.Mvvm.BindableBase
    {
        private bool _isSelected;
        private InsuranceRevenuePackage _data;

        /// <summary>
        /// Doubles as the index into the fetched package list, and it does not notify.
        /// </summary>
        public int Id { get; set; }

        public InsuranceRevenuePackage Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
