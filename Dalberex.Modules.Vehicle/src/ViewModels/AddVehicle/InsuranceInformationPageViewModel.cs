/*
 * Base for insurance-information pages, generic over a form-mode struct. On navigation it reads
 * the mode and a "Vehicle" parameter. It exposes commands to go back, choose service-center
 * locations and open the terms page, and subclasses only fix the mode type.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public abstract class InsuranceInformationPageViewModel<TPageMode> : PageViewModel where TPageMode : struct
    {
        protected InsuranceInformationPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public TPageMode FormMode { get; private set; }

        public Models.MyVehicle.MyVehicle Vehicle { get; private set; }

        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand ChooseServiceCenterLocationsCommand => new ChooseServiceCenterLocationsCommandHandler(this).Subscribe();

        /// <summary>
        /// This and the next command open the same terms page.
        /// </summary>
        public DelegateCommand OpenInsuranceDetailsCommand => new DelegateCommand(async () => await NavigationService.NavigateAsync("Dalberex_TermsAndConditionsAggregate"));

        public DelegateCommand OpenInsurancePolicyTermsCommand => new DelegateCommand(async () => await NavigationService.NavigateAsync("Dalberex_TermsAndConditionsAggregate"));

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // With no parameters, FormMode keeps its default value and Vehicle stays null.
            if (parameters == null)
            {
                return Task.CompletedTask;
            }

            // The key is the mode type's simple name. For OwnInsuranceInformationPageMode the
            // caller passes the value under "OwnInsuranceInformationPageMode", and a missing key
            // leaves FormMode unchanged.
            if (parameters.TryGetValue(typeof(TPageMode).Name, out TPageMode formMode))
            {
                FormMode = formMode;
            }

            if (parameters.TryGetValue("Vehicle", out Models.MyVehicle.MyVehicle vehicle))
            {
                Vehicle = vehicle;
            }

            return Task.CompletedTask;
        }
    }
}
