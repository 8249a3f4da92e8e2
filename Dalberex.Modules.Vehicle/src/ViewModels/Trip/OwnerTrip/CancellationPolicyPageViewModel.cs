/*
 * Backs the cancellation policy page: navigation and dialog services go to the PageViewModel base,
 * the trip service and session manager are kept as public fields, GoBack supplies a back command,
 * and arriving on the page does no work.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Prism.Services;
using System.Threading.Tasks;
using Prism.Navigation;
using Dalberex.Modules.Vehicle.Services.Trips;
using Core.FE.XAM.ViewModels.Prism;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Attributes;
using Core.FE.XAM.Commands;
using Prism.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class CancellationPolicyPageViewModel : PageViewModel
    {
        public readonly ITripService TripService;
        public readonly ISessionManager SessionManager;
        private int? _userRole;
        public DelegateCommand GoBack
        {
            // Each read constructs a new NavigationCommandHandler around the base's
            // NavigationService before asking it for the command.
            get => new NavigationCommandHandler(NavigationService).GoBack();
        }

        public CancellationPolicyPageViewModel(ITripService tripService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISessionManager sessionManager) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            SessionManager = sessionManager;
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Returns an already-completed task, so navigating here runs no loading step.
            return Task.FromResult(0);
        }
    }
}
