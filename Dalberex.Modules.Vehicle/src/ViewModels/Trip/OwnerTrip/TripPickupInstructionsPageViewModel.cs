/*
 * Backs the static trip pickup instructions page. It holds no state, and its only command
 * navigates back through the shared navigation handler.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class TripPickupInstructionsPageViewModel : PageViewModel
    {
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public TripPickupInstructionsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Nothing is loaded, so the returned task is already complete.
            return Task.FromResult(0);
        }
    }
}
