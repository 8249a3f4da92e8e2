/*
 * Car-support variant of the message form that also offers the user's vehicles. On a new
 * navigation it runs the base setup, then loads the user's role and vehicle list. Choosing a
 * vehicle by index widens the page, and sending goes through a support-specific command handler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter
{
    public sealed class HelpCenterCarSupportPageViewModel : MessageUsPageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// The list starts empty rather than null, so NotHasCars is true before the load.
        /// </summary>
        private List<Models.MyVehicle.MyVehicle> _carList = new List<Models.MyVehicle.MyVehicle>();
        /// <summary>
        /// -1 means no vehicle is chosen; any index from 0 up sets ExtendPage to true.
        /// </summary>
        private int _selectedCarIndex = -1;
        private bool _extendPage;

        public HelpCenterCarSupportPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IVehicleService vehicleService, IBlobService blobService, IUserSettingsManager userSettingsManager)
            : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            BlobService = blobService;
            _userSettingsManager = userSettingsManager;
        }

        public IVehicleService VehicleService { get; }

        public IBlobService BlobService { get; }

        public int? userRole { get; private set; }

        public List<Models.MyVehicle.MyVehicle> CarList
        {
            get => _carList;
            set
            {
                SetProperty(ref _carList, value);
                // NotHasCars derives from CarList, so its change is raised with every assignment.
                RaisePropertyChanged(nameof(NotHasCars));
            }
        }

        public bool NotHasCars => CarList == null || CarList.Count == 0;

        public int SelectedCarIndex
        {
            get => _selectedCarIndex;
            set
            {
                SetProperty(ref _selectedCarIndex, value);
                ExtendPage = value >= 0;
            }
        }

        public bool ExtendPage
        {
            get => _extendPage;
            set => SetProperty(ref _extendPage, value);
        }

        /// <summary>
        /// Replaces the base send command; a new handler and command are built on each read.
        /// </summary>
        public override DelegateCommand SendMessage => new SendMessageCommandHandler(this).Subscribe();

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            await base.OnNavigation(parameters, mode);
            // Back navigation keeps the role and list loaded earlier; only a new navigation
            // fetches them.
            if (mode != NavigationMode.New)
            {
                return;
            }

            userRole = (int)(await _userSettingsManager.GetSettings()).UserRole;
            // A missing response or data falls back to an empty list, which makes NotHasCars true.
            CarList = (await VehicleService.GetMyVehicles())?.Data ?? new List<Models.MyVehicle.MyVehicle>();
        }
    }
}
