/*
 * Shows a vehicle owner a make and model line and a verification message, and offers commands to
 * go back, open the inspection page or skip to the owner home page. The make and model are read
 * from the shared StateManager instance when navigation reaches the page, not from the navigation
 * parameters. Each command property builds a new command on every read.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.Rating
{
    public sealed class OwnerRateDriverPageViewModel : PageViewModel
    {
        #region properties
        public readonly IVehicleService VehicleService;

        private string _makeModel;

        public string MakeModel
        {
            get { return _makeModel; }
            set { SetProperty(ref _makeModel, value); }
        }
        private string _carSuccessfullyVerified;

        public string CarSuccessfullyVerified
        {
            get { return _carSuccessfullyVerified; }
            set { SetProperty(ref _carSuccessfullyVerified, value); }
        }
        /// <summary>
        /// A new handler and command are created each time this getter runs.
        /// </summary>
        public DelegateCommand GoBack
        {
            get
            {
                return
                    new NavigationCommandHandler(NavigationService).GoBack();
            }
        }

        /// <summary>
        /// Opens the inspection page by name with null as its parameters.
        /// </summary>
        public DelegateCommand OpenCarVerifiedCommand
        {
            get
            {
                return
                    new NavigationCommandHandler(NavigationService).OpenPage(
                            "Vehicle_AutoCareInspection", null);
            }
        }
        public DelegateCommand SkipCommand
        {
            get
            {

                // The absolute path starting with "/" makes Prism reset the navigation stack to a
                // NavigationPage holding the owner home page.
                return new DelegateCommand(() =>
                {
                
                    NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                    });
            }
        }

        #endregion


        #region constructors
        public OwnerRateDriverPageViewModel(IVehicleService vehicleService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
        }
        #endregion




        #region overrides

        /// <summary>
        /// Resource strings serve as the state keys; an item that is missing or not a string
        /// becomes null and joins as empty text, e.g. make "X" with no model gives the "your" text
        /// + " X ".
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            var make = StateManager.Instance.GetItem(AppResource.make) as string;
            var model = StateManager.Instance.GetItem(AppResource.model) as string;
            MakeModel = AppResource.your + " " + make + " " + model;
            // No separator is added, so the make runs straight into the resource text.
            CarSuccessfullyVerified = make + AppResource.yourCarSuccessfullyVerified;
            return Task.FromResult(0);

        }
        #endregion

    }


}
