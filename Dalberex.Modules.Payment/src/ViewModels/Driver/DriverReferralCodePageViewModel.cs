/*
 * Shows the user's invitation code and the largest referral reward, and lets the user copy the
 * code, share it as text or open the how-invites-work page. The three commands are gated on
 * NoCommandsIsExecuting, and their IsExecuting streams are registered once all of them exist.
 * InitializeAsync builds cold observables over the payment service, so no request starts until
 * InvokeCommand subscribes to them. The code is fetched first and the reward amount second, and
 * both results are written back into the reactive properties through Do.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Payment.Resources;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class DriverReferralCodePageViewModel : ReactivePageViewModel
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly Services.IPaymentService _paymentService;
        
        [Reactive]
        public string ReferralCode { get; set; }
        
        [Reactive]
        public string ReferralMaxRewardAmount { get; set; }

        public ReactiveCommand<Unit, Unit> CopyCodeToClipboardCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenSmsCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToHowInvitesWorkPageCommand { get; }
        
        public DriverReferralCodePageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IPageDialogService pageDialogService, IUserSettingsManager userSettingsManager, Services.IPaymentService paymentService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _userSettingsManager = userSettingsManager;
            _paymentService = paymentService;
            
            // "-" is shown until InitializeAsync replaces it with the fetched code.
            ReferralCode = "-";
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            CopyCodeToClipboardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCopyCodeToClipboardCommand, NoCommandsIsExecuting, Exceptions);
            OpenSmsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenSmsCommand, NoCommandsIsExecuting, Exceptions);
            NavigateToHowInvitesWorkPageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToHowInvitesWorkPageCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            
            RegisterNonParallelCommands(CopyCodeToClipboardCommand.IsExecuting, OpenSmsCommand.IsExecuting, NavigateToHowInvitesWorkPageCommand.IsExecuting);
        }

        private async Task ExecuteCopyCodeToClipboardCommand()
        {
            await Clipboard.SetTextAsync(ReferralCode);
            // The alert appears only after the clipboard write has finished.
            await _pageDialogService.DisplayAlertAsync(AppResource.codeCopied, AppResource.codeCopiedDesc, Core.FE.XAM.Resources.AppResource.ok);
        }
        
        private async Task ExecuteOpenSmsCommand()
        {
            var userSettings = await _userSettingsManager.GetSettings();

            // The format arguments are passed in a fixed order: first name, referral code, then
            // max reward. AppResource.shareReferralCodeText must use its placeholders in that
            // order.
            await Share.RequestAsync(
                new ShareTextRequest(
                    string.Format(AppResource.shareReferralCodeText,
                        userSettings.FirstName,
                        ReferralCode,
                        ReferralMaxRewardAmount)));
        }
        
        private async Task ExecuteNavigateToHowInvitesWorkPageCommand()
        {
            await NavigationService.NavigateAsync("Payment_HowInvitesWork");
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Observable.FromAsync defers the call, so each request starts only when the chain is
            // subscribed in InvokeCommand below.
            var driverReferralConfigResponse = Observable.FromAsync(() =>
                _paymentService.GetDefaultDriverReferralConfigurations())
                .Select(x => x.Data);
            
            var ownerReferralConfigResponse = Observable.FromAsync(() =>
                    _paymentService.GetDefaultOwnerReferralConfigurations())
                .Select(x => x.Data);
            
            // Do assigns whatever Data holds, so a null code would replace the "-" placeholder.
            var referralCodeObservable = Observable.FromAsync(() => _paymentService.GetUserInvitationCode())
                .Select(x => x.Data).Do(referralCode =>
                {
                    ReferralCode = referralCode;
                });
            
            // CombineLatest subscribes to both single-value requests and emits once, after both
            // responses have arrived.
            var referralMaxRewardAmount = driverReferralConfigResponse.CombineLatest(ownerReferralConfigResponse).Select(changed =>
            {
                // A null list counts as empty, and a null DiscountValue or BonusValue counts as 0.
                var driverReferralDiscountsRate = (changed.Item1 ?? new()).Select(c => c.DiscountValue.GetValueOrDefault());
                var ownerReferralDiscountRate = (changed.Item2 ?? new()).Select(c => c.BonusValue.GetValueOrDefault());

                var array = driverReferralDiscountsRate.Concat(ownerReferralDiscountRate).ToArray();
                    
                // For example, driver discounts [5, null] and owner bonuses [20] give [5, 0, 20],
                // so the result is 20. Two empty lists give 0.
                return array.Length == 0 ? 0 : array.Max();
            }).Select(referralMaxRewardAmount => referralMaxRewardAmount.ToString(CultureInfo.InvariantCulture).ConvertToCurrentCulture()).Do(referralMaxRewardAmount =>
            {
                ReferralMaxRewardAmount = referralMaxRewardAmount;
            });

            // The two invocations are awaited in turn, so the reward requests start only after the
            // code request completes.
            await InvokeCommand(referralCodeObservable, ReactiveCommandHelpers.ReportAndCompleteException);
            await InvokeCommand(referralMaxRewardAmount, ReactiveCommandHelpers.ReportAndCompleteException);
            
            // The base initialization runs last, after both properties have been loaded.
            await base.InitializeAsync(parameters);
        }
    }
}
