/*
 * Drives a two-tab page for promo codes and referrals, where SelectedIndex picks the tab and
 * IsPromosSelected is derived from it. The constructor builds every command and gates each on
 * NoCommandsIsExecuting. It then registers all of their IsExecuting streams, which is why the
 * commands have to exist first. Redeeming a promo code reads the user's role from settings, sends
 * it with the code to the payment service and shows a success or error popup. InitializeAsync
 * loads the user's invitation code. OnNavigatedTo can pre-select the promos tab and prefill a
 * promo code from navigation parameters.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Resources;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    internal class DriverPromotionsAndGiftsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// DefaultIndex and PromosIndex share the value 0, so the default tab is the promos tab and
        /// IsPromosSelected is true exactly when that tab is shown; ReferralIndex 1 is the referral
        /// tab.
        /// </summary>
        private const int DefaultIndex = 0;
        private const int PromosIndex = 0;
        private const int ReferralIndex = 1;
        
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IPaymentService _paymentService;

        /// <summary>
        /// Read-only output property filled by ToPropertyEx in the constructor; it has no setter of
        /// its own and follows SelectedIndex.
        /// </summary>
        [ObservableAsProperty]
        public bool IsPromosSelected { get; }
        
        [Reactive]
        public int SelectedIndex { get; set; }
        
        [Reactive]
        public string ReferralCode { get; set; }
        
        [Reactive]
        public string PromoCode { get; set; }

        public ReactiveCommand<Unit, Unit> RedeemPromoCodeCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToAllPromoCodesPageCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToPastInvitesPageCommand { get; }
        public ReactiveCommand<string, Unit> ChangeViewModeCommand { get; }
        public ReactiveCommand<Unit, Unit> CopyReferralCommand { get; }
        public ReactiveCommand<Unit, Unit> RedeemNewReferralCommand { get; }
        

        public DriverPromotionsAndGiftsPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler, IUserSettingsManager userSettingsManager, IPaymentService paymentService) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _paymentService = paymentService;
                    
            // For example, SelectedIndex 1 maps to false. The subscription is tied to Disposal so
            // it ends with the view model.
            this.WhenAnyValue(vm => vm.SelectedIndex)
                .Select(selectedIndex => selectedIndex == DefaultIndex)
                .ToPropertyEx(this, vm => vm.IsPromosSelected)
                .DisposeWith(Disposal);
                
            // Exceptions is observed here and also used as the sink for command failures, so every
            // command error ends up in exceptionHandler.Handle.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Created with ReactiveCommand.Create rather than the helper, so its ThrownExceptions
            // must be forwarded to Exceptions by hand on the next line.
            ChangeViewModeCommand = ReactiveCommand.Create<string>(ExecuteChangeViewModeCommand, NoCommandsIsExecuting);
            ChangeViewModeCommand.ThrownExceptions.Subscribe(Exceptions);
            
            CopyReferralCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCopyReferralCommand, NoCommandsIsExecuting, Exceptions);
            NavigateToAllPromoCodesPageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToAllPromoCodesPageCommand, NoCommandsIsExecuting, Exceptions);
            RedeemNewReferralCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRedeemNewReferralCommand, NoCommandsIsExecuting, Exceptions);
            NavigateToPastInvitesPageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToPastInvitesPageCommand, NoCommandsIsExecuting, Exceptions);
            
            // Redeem is enabled only when no command is running and PromoCode has non-whitespace
            // text; for example, "  " yields false. The two flags are merged by
            // ReactiveHelpers.CanExecuteCombiner.
            var isPromoCodeValid = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.PromoCode)
                    .Select(promoCode =>
                    {
                        return !string.IsNullOrWhiteSpace(promoCode);
                    }))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            RedeemPromoCodeCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRedeemPromoCodeCommand, isPromoCodeValid, Exceptions);
            
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            
            // Must run after every command is created, because it reads each command's IsExecuting
            // observable.
            RegisterNonParallelCommands(ChangeViewModeCommand.IsExecuting,
                CopyReferralCommand.IsExecuting,
                NavigateToAllPromoCodesPageCommand.IsExecuting,
                RedeemNewReferralCommand.IsExecuting,
                NavigateToPastInvitesPageCommand.IsExecuting,
                RedeemPromoCodeCommand.IsExecuting);
        }

        /// <summary>
        /// The command parameter is the tab index as text. "0" selects promos and "1" selects
        /// referral; any other string leaves SelectedIndex unchanged.
        /// </summary>
        private void ExecuteChangeViewModeCommand(string promosOrReferral)
        {
            if(promosOrReferral.Equals(PromosIndex.ToString()))
            {
                SelectedIndex = PromosIndex;
                return;
            }
            
            if(promosOrReferral.Equals(ReferralIndex.ToString()))
            {
                SelectedIndex = ReferralIndex;
                return;
            }
        }
        
        /// <summary>
        /// Copies whatever ReferralCode holds, which may still be unset if InitializeAsync found no
        /// code.
        /// </summary>
        private async Task ExecuteCopyReferralCommand()
        {
            await Clipboard.SetTextAsync(ReferralCode);
        }
        
        private async Task ExecuteNavigateToAllPromoCodesPageCommand()
        {
            await NavigationService.NavigateAsync("AllPromosPopupString");
        }

        private async Task ExecuteRedeemNewReferralCommand()
        {
            await NavigationService.NavigateAsync(Common.Resources.Constants.Navigation.RedeemReferralPopupScreen);
        }
        
        private async Task ExecuteNavigateToPastInvitesPageCommand()
        {
            await NavigationService.NavigateAsync(Common.Resources.Constants.Navigation.AllPastInvitesPopup);
        }

        /// <summary>
        /// PromoCode is already non-blank here because RedeemPromoCodeCommand can only execute when
        /// isPromoCodeValid is true.
        /// </summary>
        private async Task ExecuteRedeemPromoCodeCommand()
        {
            var userSettings = await _userSettingsManager.GetSettings();

            // An owner sends CarOwner, a driver or a user with both roles sends Driver, and
            // undefined roles send CarOwner.
            var userRole = userSettings.UserRole switch
            {
                UserRole.CarOwner => DomainUserRole.CarOwner,
                UserRole.Both => DomainUserRole.Driver,
                UserRole.Driver => DomainUserRole.Driver,
                UserRole.None => DomainUserRole.CarOwner,
                _ => DomainUserRole.CarOwner
            };
            
            // The role goes out as the integer value of the DomainUserRole enum member in the
            // UserType field.
            var promo = await _paymentService.ActivateUserPromoCode(new PromoCodeRequest()
            {
                PromoCode = PromoCode,
                UserType = (int)userRole
            });
            
            // Data is a boolean success flag. True opens the congratulations alert and false opens
            // the error alert. Both use the same AlertPopup with different title and message keys.
            if(promo.Data)
            {
                await NavigationService.NavigateAsync(Common.Resources.Constants.Navigation.AlertPopup, new NavigationParameters()
                {
                    {Constants.Navigation.Title, AppResource.congratulations},
                    {Constants.Navigation.Message, Resources.AppResource.promoCodeSuccessful},
                    {Constants.Navigation.PrimaryButtonText, AppResource.okay}
                });
            }
            else {
                await NavigationService.NavigateAsync(Common.Resources.Constants.Navigation.AlertPopup, new NavigationParameters()
                {
                    {Constants.Navigation.Title, AppResource.error},
                    {Constants.Navigation.Message, Resources.AppResource.promoCodeUnsuccessful},
                    {Constants.Navigation.PrimaryButtonText, AppResource.okay}
                });
            }
        }

        public override async Task InitializeAsync(Prism.Navigation.INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Runs after the base initialization. A blank or missing code leaves ReferralCode at
            // its previous value instead of overwriting it.
            var referralCodeResponse = await _paymentService.GetUserInvitationCode();
            
            if(!string.IsNullOrWhiteSpace(referralCodeResponse.Data))
            {
                ReferralCode = referralCodeResponse.Data;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a fresh navigation applies the parameters. Returning to the page, for example
            // after closing a popup, keeps the current tab and typed code.
            if (parameters.GetNavigationMode() != NavigationMode.New)
            {
                return;
            }
            
            // The "type" comparison ignores case, so "Promo" and "PROMO" also match.
            if (parameters.TryGetValue("type", out string intentType) && !string.IsNullOrWhiteSpace(intentType)
                && string.Equals("promo", intentType, StringComparison.OrdinalIgnoreCase))
            {
                if (parameters.TryGetValue("promo_code", out string promoCode) && !string.IsNullOrWhiteSpace(promoCode))
                {
                    SelectedIndex = 0;
                    // Setting PromoCode here also enables RedeemPromoCodeCommand through
                    // isPromoCodeValid, so the prefilled code can be redeemed at once.
                    PromoCode = promoCode;
                    return;
                }

                // Every path through a new navigation ends with the promos tab, index 0, selected;
                // only the promo-code prefill differs.
                SelectedIndex = 0;
            }
            else
            {
                SelectedIndex = 0;
            }
        }
    }
}
