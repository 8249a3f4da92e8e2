/*
 * Backs the pick-up inspection page. It stores the injected trip service and session manager in
 * public readonly fields and exposes only back navigation. OnNavigation hands back an already
 * completed task, so opening the page needs no loading step.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.Services.Trips;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class PickUpInspectionPageViewModel : PageViewModel
    {
        public readonly ITripService TripService;
        public readonly ISessionManager SessionManager;
        private int? _userRole;

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public PickUpInspectionPageViewModel(ITripService tripService, INavigationService navigationService, IPageDialogService pageDialogService, ISessionManager sessionManager) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            SessionManager = sessionManager;
        }

        /// <summary>
        /// There are no navigation parameters to read, so the task returned is already complete.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            return Task.FromResult(0);
        }
    }
}
