/*
 * Runs the phone-verification step of sign-up. Navigation parameters supply the phone number,
 * country and role, and the six digit boxes are joined into a validated code that is sent to the
 * identity service; success moves on to the continue-sign-up page. A countdown assigned to
 * RemainingTime drives ResendEnabled and Counter, and these gate the resend and call-me commands.
 * Every command's can-execute includes NoCommandsIsExecuting, which also feeds IsBusy, and command
 * exceptions flow through the shared Exceptions subject to the exception handler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    public sealed class VerifyPhonePageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly INativeService _nativeService;
        private readonly IIdentityService _identityService;

        #region -- Public properties --

        [Reactive] public UserCountry Country { get; set; }
        [Reactive] public string PhoneNumber { get; set; }
        [Reactive] public UserRole? UserRole { get; set; }
        /// <summary>
        /// Each digit property backs one input box; ValidateVerificationCode joins all six into
        /// VerificationCode.Value.
        /// </summary>
        [Reactive] public string Digit1 { get; set; }
        [Reactive] public string Digit2 { get; set; }
        [Reactive] public string Digit3 { get; set; }
        [Reactive] public string Digit4 { get; set; }
        [Reactive] public string Digit5 { get; set; }
        [Reactive] public string Digit6 { get; set; }

        /// <summary>
        /// Its Value is overwritten from the digit boxes whenever the verify command's can-execute
        /// is re-evaluated, so the boxes are the source of truth.
        /// </summary>
        [Reactive] public ValidatableObject<string> VerificationCode { get; set; }

        [ObservableAsProperty] public string PhoneNumberText { get; }

        [ObservableAsProperty] public bool ResendEnabled { get; }

        [ObservableAsProperty] public string Counter { get; }

        /// <summary>
        /// Whole observables are assigned here rather than single values; null emissions mean no
        /// countdown is running.
        /// </summary>
        [Reactive] public IObservable<TimeSpan?> RemainingTime { get; set; }

        #endregion

        /// <summary>
        /// A new validation command is built on every get, bound to whatever VerificationCode
        /// instance is current at that moment.
        /// </summary>
        public ICommand ValidateVerificationCodeCommand => new RequiredValidationCommand<string>(VerificationCode, AppResource.verificationCode);

        public ReactiveCommand<Unit, Unit> VerifyPhoneCommand { get; }

        public ReactiveCommand<Unit, Unit> ResendVerificationCodeCommand { get; }

        public ReactiveCommand<Unit, Unit> CallMeCommand { get; }

        public ReactiveCommand<Unit, Unit> CallUsCommand { get; }

        public VerifyPhonePageViewModel(INavigationService navigationService,
                                        ICultureManager cultureManager,
                                        IPageDialogService pageDialogService,
                                        IExceptionHandler exceptionHandler,
                                        IConfigurationsManager configurationsManager,
                                        INativeService nativeService,
                                        IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _configurationsManager = configurationsManager;
            _nativeService = nativeService;
            _identityService = identityService;

            VerificationCode = new ValidatableObject<string>();

            // WhenAnyObservable follows the most recently assigned RemainingTime observable, so
            // assigning a new countdown restarts both derived properties below.
            var remainingTime = this.WhenAnyObservable(vm => vm.RemainingTime);

            // Recomputed whenever either Country or PhoneNumber changes; either being null or
            // blank yields a null display text.
            this.WhenAnyValue(vm => vm.Country, vm => vm.PhoneNumber).Select(changed =>
                {
                    var (userCountry, phoneNumber) = changed;

                    return FormatPhoneNumberText(userCountry, phoneNumber);
                })
                .ToPropertyEx(this, vm => vm.PhoneNumberText)
                .DisposeWith(Disposal);

            // Resend is allowed when there is no countdown (null) or it has reached zero; with
            // 00:30 left this yields false.
            remainingTime.Select(remainingTime =>
                    {
                        if (remainingTime.HasValue)
                        {
                            return remainingTime <= TimeSpan.Zero;
                        }

                        return true;
                    })
                    .ToPropertyEx(this, vm => vm.ResendEnabled)
                    .DisposeWith(Disposal);

            // Shows the time as minutes:seconds, for example 90 seconds as "01:30", passed through
            // ConvertToCurrentCulture; null once the countdown ends or when none is running.
            remainingTime.Select(remainingTime =>
                    {
                        if (remainingTime.HasValue && remainingTime > TimeSpan.Zero)
                        {
                            return $"{remainingTime:mm\\:ss}".ConvertToCurrentCulture();
                        }

                        return null;
                    })
                    .ToPropertyEx(this, vm => vm.Counter)
                    .DisposeWith(Disposal);

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // The digit values are ignored by the lambda, but listing them makes every keystroke
            // re-run the check, which also rewrites VerificationCode.Value as a side effect.
            var verifyPhoneCommandCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber,
                    vm => vm.Digit1,
                    vm => vm.Digit2,
                    vm => vm.Digit3,
                    vm => vm.Digit4,
                    vm => vm.Digit5,
                    vm => vm.Digit6,
                    (phoneNumber, _, _, _, _, _, _)
                        => ValidatePhoneNumber(phoneNumber) && ValidateVerificationCode()))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            VerifyPhoneCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteVerifyPhoneCommand,
                verifyPhoneCommandCanExecute,
                Exceptions);

            // Resend needs a non-blank phone number and a finished or absent countdown, on top of
            // no other command running.
            var resendSmsCommandCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber,
                    vm => vm.ResendEnabled, (phoneNumber, resendEnabled)
                                                => resendEnabled && ValidatePhoneNumber(phoneNumber)))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ResendVerificationCodeCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteResendVerificationCodeCommand,
                resendSmsCommandCanExecute,
                Exceptions);

            // Uses the same rule as resend, so calling and resending unlock together when the
            // countdown ends.
            var callMeCommandCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber,
                    vm => vm.ResendEnabled, (phoneNumber, resendEnabled)
                                                => resendEnabled && ValidatePhoneNumber(phoneNumber)))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            CallMeCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallMeCommand,
                callMeCommandCanExecute,
                Exceptions);

            // Calling support depends only on no other command running, so it stays available
            // during the countdown.
            CallUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallUsCommand,
                NoCommandsIsExecuting,
                Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // All four IsExecuting streams are handed to RegisterNonParallelCommands, the same
            // group whose idle state NoCommandsIsExecuting reports.
            RegisterNonParallelCommands(VerifyPhoneCommand.IsExecuting,
                ResendVerificationCodeCommand.IsExecuting,
                CallMeCommand.IsExecuting,
                CallUsCommand.IsExecuting);
        }

        #region -- Private helpers --

        /// <summary>
        /// The null and blank checks use the arguments, but the formatting reads the PhoneNumber
        /// and Country properties, which hold the same values when called from the WhenAnyValue
        /// pipeline. A leading "0" is skipped: "0501234567" gives provider "50" and local part
        /// "1234567". The number needs at least 3 characters when it starts with "0" and 2
        /// otherwise, or Substring throws.
        /// </summary>
        private string FormatPhoneNumberText(UserCountry userCountry, string phoneNumber)
        {
            if (userCountry == null
                || string.IsNullOrWhiteSpace(phoneNumber))
            {
                return null;
            }

            // Right-to-left cultures reverse the order, giving "1234567 (50) DialCode" instead of
            // "DialCode (50) 1234567".
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                var localvalue = PhoneNumber.IndexOf("0", StringComparison.Ordinal) == 0
                    ? PhoneNumber.Substring(3, PhoneNumber.Length - 3)
                    : PhoneNumber.Substring(2, PhoneNumber.Length - 2);
                var provider = PhoneNumber.IndexOf("0", StringComparison.Ordinal) == 0
                    ? PhoneNumber.Substring(1, 2)
                    : PhoneNumber.Substring(0, 2);

                return $"{localvalue} ({provider}) {Country.DialCode}";
            }

            {
                var provider = PhoneNumber.IndexOf("0", StringComparison.Ordinal) == 0
                    ? PhoneNumber.Substring(1, 2)
                    : PhoneNumber.Substring(0, 2);
                var localvalue = PhoneNumber.IndexOf("0", StringComparison.Ordinal) == 0
                    ? PhoneNumber.Substring(3, PhoneNumber.Length - 3)
                    : PhoneNumber.Substring(2, PhoneNumber.Length - 2);

                return $"{Country.DialCode} ({provider}) {localvalue}";
            }
        }

        #endregion

        #region -- Overrides --

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The Identity configuration is loaded here so that ResetRemainingTime, called from
            // OnNavigatedTo, can read the resend block duration.
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

            // Each key is optional; a missing key leaves the matching property at its previous
            // value.
            if (parameters.TryGetValue("PhoneNumber", out string phoneNumber))
            {
                PhoneNumber = phoneNumber;
            }

            if (parameters.TryGetValue("UserCountry", out UserCountry country))
            {
                Country = country;
            }

            if (parameters.TryGetValue("UserRole", out UserRole userRole))
            {
                UserRole = userRole;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The countdown starts on arrival only when a phone number exists. Otherwise a single
            // null is emitted, which enables ResendEnabled, but the resend and call-me commands
            // still stay disabled because the phone number check fails.
            if (ValidatePhoneNumber(PhoneNumber))
            {
                ResetRemainingTime();
            }
            else
            {
                RemainingTime = Observable.Return<TimeSpan?>(null);
            }

            _nativeService.HideKeyboard();
        }

        #endregion

        #region -- Private helpers --

        private async Task ExecuteVerifyPhoneCommand()
        {
            var response = await _identityService.VerifyPhoneNumber2(PhoneNumber, VerificationCode.Value, Country.CountryCode);
            // Codes 0 and 120 both count as verified; a null response or any other code leaves the
            // user on this page without a message here.
            if (response != null && response.SuccessCode is 0 or 120)
            {
                // Phone number and country are forwarded under the same keys that InitializeAsync
                // reads.
                await NavigationService.NavigateAsync("Identity_ContinueSignUpPage", new NavigationParameters { { "PhoneNumber", PhoneNumber }, { "UserCountry", Country } });
            }
        }

        private async Task ExecuteResendVerificationCodeCommand()
        {
            // Only codes 0 and 150 are handled; any other code is ignored without feedback.
            var response = await _identityService.SendVerificationSms2(PhoneNumber, Country.CountryCode);

            switch (response.SuccessCode)
            {
                case 0:
                    {
                        // The countdown restarts before the alert is shown, so resend stays
                        // disabled while the dialog is open.
                        ResetRemainingTime();

                        await _pageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.verificationCodeResent, AppResource.ok);

                        break;
                    }
                // Code 150 clears the countdown, which re-enables the resend and call-me buttons.
                // It then shows the limit message, formatted with the configured maximum SMS count
                // and the support number.
                case 150:
                    {
                        RemainingTime = Observable.Return<TimeSpan?>(null);

                        await _configurationsManager.EnsureConfigurationsLoaded( ConfigurationGroup.Identity);

                        var remainingTryCount = _configurationsManager.Configurations.Identity.MaximumNumberOfAllowedVerificationSms;

                        var contactPhoneNumber = _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;

                        var contactUs = await _pageDialogService.DisplayAlertAsync(null,
                            string.Format(AppResource.verificationCodeError,
                                remainingTryCount,
                                contactPhoneNumber
                            ),
                            AppResource.contactSupport,
                            AppResource.dismiss);

                        // DisplayAlertAsync returns true for the first button (contactSupport),
                        // which opens the dialer with the support number.
                        if (contactUs)
                        {
                            await Launcher.OpenAsync(new Uri($"tel:{contactPhoneNumber}"));
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Mirrors the resend flow, but asks the service to call the user instead of sending an
        /// SMS; 0 restarts the countdown and 150 shows the limit dialog.
        /// </summary>
        private async Task ExecuteCallMeCommand()
        {
            var response = await _identityService.VerificationCall(PhoneNumber, Country.CountryCode);

            switch (response.SuccessCode)
            {
                case 0:
                    {
                        ResetRemainingTime();

                        await _pageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.VerifyProviderWillCallYou, AppResource.ok);

                        break;
                    }
                case 150:
                    {
                        RemainingTime = Observable.Return<TimeSpan?>(null);

                        await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

                        var remainingTryCount = _configurationsManager.Configurations.Identity.MaximumNumberOfAllowedVerificationSms;

                        // A null support number becomes empty here, so the message formats as
                        // blank and the dialer receives "tel:" with no number.
                        var contactPhoneNumber = _configurationsManager.Configurations.Identity.ContactUsPhoneNumber ?? "";

                        var contactUs = await _pageDialogService.DisplayAlertAsync(null,
                            String.Format(AppResource.verificationCodeError,
                                remainingTryCount,
                                contactPhoneNumber
                            ),
                            AppResource.contactSupport,
                            AppResource.dismiss);

                        if (contactUs)
                        {
                            await Launcher.OpenAsync(new Uri($"tel:{contactPhoneNumber}"));
                        }

                        break;
                    }
            }
        }

        private async Task ExecuteCallUsCommand()
        {
            // The configuration is loaded before reading ContactUsPhoneNumber, in case this
            // command runs before anything else has loaded it.
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

            var uri = "tel:" + _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;

            await Launcher.OpenAsync(new Uri(uri));
        }

        /// <summary>
        /// NotNullWhen(true) tells the compiler that phoneNumber is non-null after a true result.
        /// </summary>
        private bool ValidatePhoneNumber([NotNullWhen(true)] string phoneNumber)
        {
            return !string.IsNullOrWhiteSpace(phoneNumber);
        }

        /// <summary>
        /// Joins the six digit boxes with an empty separator, writes the result to
        /// VerificationCode, runs the required-field validation command, and then returns the
        /// result of Validate().
        /// </summary>
        private bool ValidateVerificationCode()
        {
            VerificationCode.Value = StringUtilities.Join(string.Empty, Digit1, Digit2, Digit3, Digit4, Digit5, Digit6);

            ValidateVerificationCodeCommand.TryExecuteCommand();

            return VerificationCode.Validate();
        }

        /// <summary>
        /// With a 2-minute block, fullDuration is 120 s. Interval emits 0, 1, 2… each second, and
        /// TakeWhile keeps 0 to 119. The first tick after one second shows 01:59 and the last
        /// yields zero, which is mapped to null, so the countdown ends in the "no countdown" state.
        /// A 0-minute block completes without emitting anything.
        /// </summary>
        private void ResetRemainingTime()
        {
            var blockResendValueInMinutes = _configurationsManager.Configurations.Identity.DurationToBlockReSendSmsInMinutes;

            // The constructor arguments are days, hours, minutes and seconds, so only the minutes
            // field is set.
            var fullDuration = new TimeSpan(0, 0, blockResendValueInMinutes, 0);

            RemainingTime = Observable.Interval(TimeSpan.FromSeconds(1))
                                      //stop it when 0 reached
                                      .TakeWhile(secondsPassed => ((secondsPassed + 1) <= fullDuration.TotalSeconds))
                                      .Select(secondsPassed =>
                                      {
                                          var remainingDuration = fullDuration.Subtract(TimeSpan.FromSeconds(secondsPassed + 1));

                                          if (remainingDuration > TimeSpan.Zero)
                                          {
                                              return remainingDuration;
                                          }

                                          // ObserveOn moves the ticks off the Interval timer
                                          // thread onto the UI thread, because they update
                                          // properties bound to the view.
                                          return (TimeSpan?)null;
                                      }).ObserveOn(RxApp.MainThreadScheduler);
        }

        #endregion
    }
}
