/*
 * Backs the payout policy page. It offers back navigation and a command that opens a fixed
 * store-locator web address through the Xamarin.Essentials Launcher. The constructor stores the
 * injected trip service and session manager in public readonly fields. OnNavigation loads nothing.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Dalberex.Modules.Vehicle.Services.Trips;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class PayOutPolicyPageViewModel : PageViewModel
    {
        public readonly ITripService TripService;
        public readonly ISessionManager SessionManager;
        private int? _userRole;

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        /// <summary>
        /// The platform opens the https address with its default handler, normally the browser.
        /// Nothing here catches a failure.
        /// </summary>
        public DelegateCommand OpenFawryWebsiteCommand => new DelegateCommand(async () =>
        {
            await Launcher.OpenAsync("https://fawry.com/storelocator/");
        });

        public PayOutPolicyPageViewModel(ITripService tripService, INavigationService navigationService, IPageDialogService pageDialogService, ISessionManager sessionManager) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            SessionManager = sessionManager;
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Task.FromResult(0) gives a task that is already complete, since there is no work to
            // wait for.
            return Task.FromResult(0);
        }
    }
}
