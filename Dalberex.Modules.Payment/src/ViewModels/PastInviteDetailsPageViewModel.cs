/*
 * Shows one past referral invite. Initialize copies the invite passed under "SelectedInvite" into
 * the reactive Invite property for the page to bind, and a command opens the how-invites-work
 * page. Errors pushed to Exceptions go to the injected handler, and the busy flag follows
 * NoCommandsIsExecuting.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Models.Observables;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Dalberex.Modules.Payment.ViewModels
{
    public sealed class PastInviteDetailsPageViewModel : ReactivePageViewModel
    {
        #region Properties

        [Reactive] public ReferralInviteCardViewModel Invite { get; set; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> NavigateToHowInvitesWorkPageCommand { get; }

        #endregion

        #region Constructor

        public PastInviteDetailsPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler) :
            base(navigationService, cultureManager)
        {
            // The subscription is tied to Disposal, so it ends when the view model is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            NavigateToHowInvitesWorkPageCommand = ReactiveHelpers.CreateCommandFromTask(() => ExecuteNavigateToHowInvitesWorkPageCommand(), NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        #endregion

        private async Task ExecuteNavigateToHowInvitesWorkPageCommand()
        {
            // This string is a Prism navigation key and must match the name the target page is
            // registered under.
            await NavigationService.NavigateAsync("Payment_HowInvitesWork");
        }

        #region Lifecycle

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If the key is absent or cannot be read as a ReferralInviteCardViewModel, Invite
            // keeps its current value, which is null on first load.
            if (parameters.TryGetValue("SelectedInvite", out ReferralInviteCardViewModel invite))
            {
                Invite = invite;
            }
        }

        #endregion
    }
}
