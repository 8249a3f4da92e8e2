/*
 * Page view model with no data of its own. It offers only a back command, and its navigation hook
 * does nothing and completes at once.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class AlredorInspectionsPageViewModel : PageViewModel
    {
        public AlredorInspectionsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode) => Task.CompletedTask;
    }
}
