/*
 * Backs an insurance page that offers three navigation actions, back and two named pages, and does
 * no work when it is navigated to.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.ViewModels.SideMenu
{
    public sealed class InsurancePageViewModel : PageViewModel
    {
        /// <summary>
        /// Each get builds a new command from NavigationCommandHandler, so a binding gets a fresh
        /// instance on every read.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand OpenTermsAndConditionsCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_TermsAndConditions");
        public DelegateCommand InsurancePolicyCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_InsurancePolicy");

        public InsurancePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
        }

        /// <summary>
        /// Returns an already completed task, since this page needs no setup on navigation.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            return Task.FromResult(0);
        }
    }
}
