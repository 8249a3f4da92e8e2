/*
 * Fills the verified-car confirmation texts from the make and model strings stored in
 * StateManager. It offers commands to go back, open the inspection page, or skip to the car owner
 * home.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleCarVerifiedPageViewModel : PageViewModel
    {
        #region Service

        public readonly IVehicleService VehicleService;

        #endregion Service

        #region Properties

        private string _makeModel;

        public string MakeModel
        {
            get => _makeModel;
            set => SetProperty(ref _makeModel, value);
        }

        private string _carSuccessfullyVerified;

        public string CarSuccessfullyVerified
        {
            get => _carSuccessfullyVerified;
            set => SetProperty(ref _carSuccessfullyVerified, value);
        }

        #endregion Properties

        #region Commands


        /// <summary>
        /// Each read of this property and the two below it builds a new command.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand OpenCarVerifiedCommand => new NavigationCommandHandler(NavigationService).OpenPage("Vehicle_AutoCareInspection");

        /// <summary>
        /// The leading slash makes Prism navigate absolutely, so the navigation stack is replaced
        /// with a new NavigationPage holding the home page.
        /// </summary>
        public DelegateCommand SkipCommand => new DelegateCommand(() => NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome"));

        #endregion Commands

        #region Constructor

        public AddVehicleCarVerifiedPageViewModel(IVehicleService vehicleService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
        }

        #endregion Constructor

        #region override Methods

        /// <summary>
        /// Runs for every navigation mode, so the texts are rebuilt each time the page is shown.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // The StateManager keys are the localized make and model resource strings. A missing
            // item gives null, which concatenates as nothing, leaving just the spaces.
            string make = StateManager.Instance.GetItem(AppResource.make) as string;
            string model = StateManager.Instance.GetItem(AppResource.model) as string;
            MakeModel = AppResource.your + " " + make + " " + model;
            CarSuccessfullyVerified = make + AppResource.yourCarSuccessfullyVerified;

            return Task.FromResult(0);
        }

        #endregion Overrides
    }

}
