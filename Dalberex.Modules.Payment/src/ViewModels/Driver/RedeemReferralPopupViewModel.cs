/*
 * Backs a popup where a driver enters and redeems a referral code. On initialization it fetches
 * any code already applied; if one exists, the code is shown and marked as applied, which disables
 * redeeming. Redeeming sends the code to the payment service and reports the outcome in an
 * AlertPopup, updating the applied flag. Both commands share the NoCommandsIsExecuting gate.
 * Errors from either command flow into Exceptions, which the injected exception handler consumes.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Driver;

public sealed class RedeemReferralPopupViewModel : ReactivePageViewModel
{
    private readonly IPaymentService _paymentService;

    [Reactive] public string ReferralCode { get; set; }
    [Reactive] public bool IsReferralCodeAlreadyApplied { get; set; }

    public ReactiveCommand<Unit, Unit> GoToHowItWorksCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> RedeemCommand { get; private set; }

    public RedeemReferralPopupViewModel(INavigationService navigationService, ICultureManager cultureManager,
        IExceptionHandler exceptionHandler, 
        IPaymentService paymentService) : base(navigationService, cultureManager)
    {
        _paymentService = paymentService;

        // Starts empty rather than null, which keeps Redeem disabled until non-blank text is
        // entered.
        this.ReferralCode = string.Empty;

        // Subscribing here means exceptions from any command created with this.Exceptions reach
        // the handler; the subscription is disposed with the view model.
        Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

        // Redeem is enabled only when no command is running, no code is applied yet and the code
        // is not blank or whitespace. The two results are merged by CanExecuteCombiner.
        IObservable<bool> redeemCommandCanExecuteObservable = this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.IsReferralCodeAlreadyApplied, vm => vm.ReferralCode, (isReferralCodeAlreadyApplied, referralCode) =>
        {
            return !isReferralCodeAlreadyApplied && !string.IsNullOrWhiteSpace(referralCode);
        })).Select(ReactiveHelpers.CanExecuteCombiner);

        this.RedeemCommand = ReactiveHelpers.CreateCommandFromTask(this.ExecuteRedeemCommand, redeemCommandCanExecuteObservable, this.Exceptions);
        this.GoToHowItWorksCommand = ReactiveHelpers.CreateCommandFromTask(this.ExecuteGoToHowItWorksCommand, this.NoCommandsIsExecuting, this.Exceptions);

        this.SetIsBusyFromIsNoCommandsExecutingObservable(this.NoCommandsIsExecuting);
        // Both commands' IsExecuting streams are registered with the base class's non-parallel
        // tracking, which goes with the busy state set from NoCommandsIsExecuting above.
        this.RegisterNonParallelCommands(this.RedeemCommand.IsExecuting, this.GoToHowItWorksCommand.IsExecuting);
    }

    /// <summary>
    ///     Executes the redeem referral command.
    /// </summary>
    /// <returns><see cref="Task"/>.</returns>
    private async Task ExecuteRedeemCommand()
    {
        BaseResponse<bool> userInvitationCodeUpdateResponse = await this._paymentService.UpdateUserInvitationCode(ReferralCode);

        // On success the congratulation popup is awaited first, then the applied flag is set,
        // which turns Redeem off.
        if (userInvitationCodeUpdateResponse.Data == true)
        {
            await NavigationService.NavigateAsync("AlertPopup", new NavigationParameters
            {
                { "Title", Dalberex.Common.Resources.AppResource.congratulations },
                { "Message", AppResource.referralCodeSuccessful },
                { "PrimaryButtonText", Dalberex.Common.Resources.AppResource.okay },
            });

            IsReferralCodeAlreadyApplied = true;
        }
        else if (userInvitationCodeUpdateResponse.SuccessCode == 12)
        {
            // Success code 12 gets its own ineligible message and leaves the applied flag as it
            // was.
            await NavigationService.NavigateAsync("AlertPopup", new NavigationParameters
            {
                { "Title", Dalberex.Common.Resources.AppResource.error },
                { "Message", AppResource.ineligibleReferralCode },
                { "PrimaryButtonText", Dalberex.Common.Resources.AppResource.okay },
            });
        }
        else
        {
            // Any other failure shows the generic message and clears the flag, so the user can
            // correct the code and try again.
            await NavigationService.NavigateAsync("AlertPopup", new NavigationParameters
            {
                { "Title", Dalberex.Common.Resources.AppResource.error },
                { "Message", AppResource.referralCodeUnsuccessful },
                { "PrimaryButtonText", Dalberex.Common.Resources.AppResource.okay },
            });

            IsReferralCodeAlreadyApplied = false;
        }
    }

    private async Task ExecuteGoToHowItWorksCommand()
    {
        await NavigationService.NavigateAsync("Payment_HowInvitesWork");
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);

        // Runs after base initialization; a non-blank code in the response means one was already
        // applied.
        BaseResponse<string> userInvitationCodeResponse = await this._paymentService.GetUserReferralCode();

        if (string.IsNullOrWhiteSpace(userInvitationCodeResponse.Data))
        {
            IsReferralCodeAlreadyApplied = false;
        }
        else
        {
            // Shows the existing code and locks it, so Redeem stays disabled for the life of the
            // popup.
            ReferralCode = userInvitationCodeResponse.Data;
            IsReferralCodeAlreadyApplied = true;
        }
    }
}
