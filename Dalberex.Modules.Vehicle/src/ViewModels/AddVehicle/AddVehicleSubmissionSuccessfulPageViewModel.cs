/*
 * Backs a page that receives a vehicle through navigation parameters, shows its make, model and
 * year text, and offers commands to open the auto inspection flow or go straight to the car owner
 * home.
 */
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleSubmissionSuccessfulPageViewModel : PageViewModel
    {
        private Models.MyVehicle.MyVehicle _vehicle;

        public AddVehicleSubmissionSuccessfulPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public Models.MyVehicle.MyVehicle Vehicle
        {
            get => _vehicle;
            // MakeModelYear is computed from Vehicle, so the setter raises its change too, keeping
            // bindings current.
            set
            {
                SetProperty(ref _vehicle, value);
                RaisePropertyChanged(nameof(MakeModelYear));
            }
        }

        public string MakeModelYear => Vehicle?.VehicleMakeAndModelAndManufactureYear;

        /// <summary>
        /// Being an expression-bodied property, each read builds a new handler and command;
        /// OpenAutoInspectionPageCommand reads this same property, so it also gets a fresh one.
        /// </summary>
        public DelegateCommand OpenUploadAutoInspectionPageCommand =>
            new OpenUploadAutoInspectionPageCommandHandler(nameof(Vehicle), nameof(OpenUploadAutoInspectionPageCommandHandler), this).Subscribe();

        public DelegateCommand OpenAutoInspectionPageCommand => OpenUploadAutoInspectionPageCommand;

        /// <summary>
        /// The leading slash makes Prism navigate absolutely, replacing the navigation stack with
        /// the NavigationPage and home page.
        /// </summary>
        public DelegateCommand SkipAlredorCommand => new DelegateCommand(async () => await NavigationService.NavigateAsync($"/NavigationPage/Dalberex_CarOwnerHome"));

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // If the Vehicle parameter is absent or of another type, the current Vehicle is kept.
            if (parameters != null && parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle vehicle))
            {
                Vehicle = vehicle;
            }

            return Task.CompletedTask;
        }
    }
}
