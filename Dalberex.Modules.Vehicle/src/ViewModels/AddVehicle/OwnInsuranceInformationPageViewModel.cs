/*
 * Concrete insurance-information page view model that ties the shared base behaviour to the
 * OwnInsuranceInformationPageMode form mode; it adds no members.
 */
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class OwnInsuranceInformationPageViewModel : InsuranceInformationPageViewModel<OwnInsuranceInformationPageMode>
    {
        public OwnInsuranceInformationPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }
    }
}
