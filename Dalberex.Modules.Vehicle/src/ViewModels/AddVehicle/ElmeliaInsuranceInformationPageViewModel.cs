/*
 * Concrete insurance-information page view model that ties the shared base behaviour to the
 * ElmeliaInsuranceInformationPageMode form mode; it adds no members.
 */
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class ElmeliaInsuranceInformationPageViewModel : InsuranceInformationPageViewModel<ElmeliaInsuranceInformationPageMode>
    {
        public ElmeliaInsuranceInformationPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }
    }
}
