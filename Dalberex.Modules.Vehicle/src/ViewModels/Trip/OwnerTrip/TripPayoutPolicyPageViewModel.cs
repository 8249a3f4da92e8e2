/*
 * Backs the trip payout policy page. It offers back navigation and a command that opens a fixed
 * store-locator web address. It needs no services beyond navigation and dialogs, and OnNavigation
 * does nothing.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class TripPayoutPolicyPageViewModel : PageViewModel
    {
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand OpenFawryWebsiteCommand => new DelegateCommand(async () =>
        {
            // The https address goes to the platform's default handler, normally the browser.
            await Launcher.OpenAsync("https://fawry.com/storelocator/");
        });

        public TripPayoutPolicyPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            return Task.FromResult(0);
        }
    }
}
