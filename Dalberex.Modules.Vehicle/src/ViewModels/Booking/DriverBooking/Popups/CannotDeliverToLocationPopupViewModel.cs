/*
 * Backs a popup with no state or commands of its own. Navigating into it completes immediately,
 * without reading any parameters.
 */
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking.Popups
{
    internal class CannotDeliverToLocationPopupViewModel : PageViewModel
    {
        public CannotDeliverToLocationPopupViewModel(
            INavigationService navigationService, 
            IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            return Task.CompletedTask;

        }
    }
}
