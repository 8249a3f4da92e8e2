/*
 * View model for a login page where the user types a temporary password received by SMS.
 * InitializeAsync takes the country and phone number from the navigation parameters and loads the
 * identity configuration. OnNavigatedTo then starts the resend countdown if a phone number is
 * present. Confirm logs in with the dial code plus the phone number, saves the dial code and flag
 * to user settings, and routes to terms acceptance, password change or a home page for the user's
 * role. Resend either asks for another temporary password or, once the limit is hit, dials the
 * support number. RemainingTime is replaced with a new observable whenever the countdown restarts
 * or stops.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using static Dalberex.Modules.Identity.Managers.LoginManager;
using static Dalberex.Modules.Identity.Resources.AppResource;
using static Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed partial class EnterTempPasswordPageViewModel : Core.FE.XAM.ViewModels.Reactive.ReactivePageViewModel
    {
        #region Fields

        private readonly IPageDialogService _pageDialogService;
        private readonly IPopUpService _popUpService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly INativeService _nativeService; private readonly IIdentityService _identityService;
        private readonly ILoginManager _loginManager;
        private readonly string _primaryText;
        private readonly bool _isFlagEnabled;
        private readonly string _secondaryText;

        #endregion Fields

        #region Observable Properties

        [Reactive] public UserCountry UserCountry { get; set; }

        [Reactive] public string PhoneNumber { get; set; }

        [Reactive] public ValidatableObject<string> TempPassword { get; set; }

        [Reactive] public bool IsPasswordHidden { get; set; } = true;

        [Reactive] public bool MaxNumOfResetsReached { get; set; }

        /// <summary>
        /// Starts as a single null so bindings see no countdown before navigation. A null element
        /// always means no time is left.
        /// </summary>
        [Reactive] public IObservable<TimeSpan?> RemainingTime { get; set; } = Observable.Return<TimeSpan?>(null);

        #endregion Observable Properties

        #region View Model Properties

        [ObservableAsProperty] public string PhoneNumberText { get; }

        [ObservableAsProperty] public bool ResendEnabled { get; }

        [ObservableAsProperty] public string Counter { get; }

        /// <summary>
        /// Expression-bodied, so each read builds a new command bound to whatever TempPassword
        /// object is current at that moment.
        /// </summary>
        public ICommand ValidateTempPasswordCommand => new RequiredValidationCommand<string>(TempPassword,
            Resources.AppResource.password);

        #endregion View Model Properties

        #region Commands

        public ReactiveCommand<Unit, Unit> ConfirmCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> ResendTempPasswordCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> FlipPasswordVisibilityCommand { get; private set; }

        #endregion Commands

        #region Methods

        /// <summary>
        /// NotNullWhen(true) lets callers treat phoneNumber as non-null after a true result. Null,
        /// empty and whitespace-only values all count as invalid.
        /// </summary>
        private bool ValidatePhoneNumber([NotNullWhen(true)] string phoneNumber)
        {
            return !string.IsNullOrWhiteSpace(phoneNumber);
        }

        /// <summary>
        /// Splits the number into a two-digit area part and the rest, skipping a leading "0". For
        /// example, "0521234567" gives code "52" and rest "1234567", which formats as "{DialCode}
        /// (52) 1234567". The number needs at least two characters, or three when it starts with
        /// "0".
        /// </summary>
        private string FormatPhoneNumberText(UserCountry userCountry, string phoneNumber)
        {
            if (userCountry == null || string.IsNullOrWhiteSpace(phoneNumber))
            {
                return string.Empty;
            }

            // In right-to-left cultures the parts go in reverse order: rest, then code, then dial
            // code. This keeps the visual reading order the same as in left-to-right text.
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                var result = phoneNumber.IndexOf("0", StringComparison.Ordinal) != 0 ? phoneNumber[2..] : phoneNumber[3..];
                var code = phoneNumber.IndexOf("0", StringComparison.Ordinal) == 0 ? phoneNumber.Substring(1, 2) : phoneNumber.Substring(0, 2);
                return $"{result} ({code}) {userCountry.DialCode}";
            }
            else
            {
                var code = phoneNumber.IndexOf("0", StringComparison.Ordinal) == 0 ? phoneNumber.Substring(1, 2) : phoneNumber.Substring(0, 2);
                var result = phoneNumber.IndexOf("0", StringComparison.Ordinal) != 0 ? phoneNumber[2..] : phoneNumber[3..];
                return $"{userCountry.DialCode} ({code}) {result}";
            }
        }

        /// <summary>
        /// Runs the required-field command against TempPassword first, then returns the object's
        /// own Validate result.
        /// </summary>
        private bool ValidateTempPassword()
        {
            ValidateTempPasswordCommand.TryExecuteCommand();
            return TempPassword.Validate();
        }

        /// <summary>
        /// Interval emits 0, 1, 2, … once a second, so secondsPassed + 1 is the number of elapsed
        /// seconds. With 2 minutes (120 s), the sequence emits 119 s down to 1 s, then null at 120
        /// elapsed, and completes on the next tick. A zero duration completes at once with no
        /// elements.
        /// </summary>
        private void ResetRemainingTime()
        {
            var durationToBlockResendInMinutes = _configurationsManager.Configurations.Identity.DurationToBlockReSendSmsInMinutes;
            // The TimeSpan constructor takes days, hours, minutes, seconds, so the configured
            // value fills the minutes field.
            var fullDuration = new TimeSpan(0, 0, durationToBlockResendInMinutes, 0);
            RemainingTime = Observable.Interval(TimeSpan.FromSeconds(1))
                .TakeWhile(secondsPassed => (secondsPassed + 1) <= fullDuration.TotalSeconds)
                .Select(secondsPassed =>
                {
                    var remainingTime = fullDuration.Subtract(TimeSpan.FromSeconds(secondsPassed + 1));
                    return remainingTime <= TimeSpan.Zero ? default(TimeSpan?) : remainingTime;
                })
                .ObserveOn(RxApp.MainThreadScheduler);
        }

        private async Task ExecuteConfirmCommand()
        {
            // Login uses the full international number, meaning the dial code joined directly to
            // the local number.
            var loginResult = await _loginManager.Login(UserCountry.DialCode + PhoneNumber, UserCountry.CountryCode, TempPassword.Value);

            var successCode = loginResult.Item2.SuccessCode;

            // Only these success codes continue. Any other code leaves the page as it is, with no
            // navigation and no message.
            if (successCode is 0 or 190 or 191 or 193)
            {
                // The selected dial code and flag are saved before any navigation, so they persist
                // whichever page comes next.
                var userSettings = await _userSettingsManager.GetSettings();
                userSettings.SelectedDialCode = UserCountry.DialCode;
                userSettings.SelectedFlag = UserCountry.Flag;
                await _userSettingsManager.UpdateProfile(userSettings);

                // The checks run in a fixed order: terms acceptance first, then a required
                // password change (which gets the temporary password as its current password), and
                // only then role routing.
                if (!userSettings.IsTermsAccepted)
                {
                    await NavigationService.NavigateAsync("Dalberex_AcceptTerms", new NavigationParameters { { "TermsAndConditionMode", TermsAndConditionMode.FromLogin }, { "UserRole", userSettings.UserRole } });
                }
                else if (userSettings.IsChangePasswordRequired)
                {
                    await NavigationService.NavigateAsync("Identity_ChangePassword",
                        (nameof(ChangePasswordPageMode), ChangePasswordPageMode.FromLogin), ("CurrentPassword", TempPassword.Value));
                }
                else
                {
                    // The user is asked for a role when the login reports no role or the stored
                    // role is neither CarOwner nor Driver.
                    if (loginResult.Item1 == LoginStatus.SuccessWithoutUserRole || !(userSettings.UserRole is UserRole.CarOwner or UserRole.Driver))
                    {
                        var selectedUserRole = await _popUpService.ShowResultPopUpAsync<UserRole?>("Identity_SelectUserRolePopUp");
                        if (selectedUserRole.HasValue)
                        {
                            userSettings.UserRole = selectedUserRole.Value;
                            await _userSettingsManager.UpdateProfile(userSettings);
                        }
                        else
                        {
                            // A dismissed popup (null) ends the method without navigating, leaving
                            // the user on this page.
                            return;
                        }
                    }
                    switch (userSettings.UserRole)
                    {
                        case UserRole.CarOwner:
                            // The leading "/" makes Prism reset the navigation stack, so the login
                            // pages cannot be reached with back navigation.
                            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                            break;
                        case UserRole.Driver:
                            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                            break;
                        case UserRole.None:
                        default:
                            // Reached when the popup returns UserRole.None or any value without a
                            // home page.
                            throw new InvalidEnumArgumentException(nameof(UserRole), (int)userSettings.UserRole, typeof(UserRole));
                    }
                }
            }
        }

        private async Task ExecuteResendTempPasswordCommand()
        {
            // The configuration is loaded here because the support number is needed on both
            // branches.
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
            var phoneNumber = _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;
            var phoneNumberProtocolLink = "tel:" + phoneNumber;
            if (MaxNumOfResetsReached)
            {
                // Once the limit is reached, this command only opens the dialer and sends no
                // further SMS.
                await Launcher.OpenAsync(new Uri(phoneNumberProtocolLink));
            }
            else
            {
                var resendResult = await _identityService.SendForgotPassword(UserCountry.DialCode + PhoneNumber);
                // Code 150 marks the reset limit. The flag switches later presses to the dialer,
                // and RemainingTime is set to a single null to stop the countdown.
                if (resendResult.SuccessCode == 150)
                {
                    MaxNumOfResetsReached = true;
                    RemainingTime = Observable.Return(default(TimeSpan?));
                    var mumOfTempResets = _configurationsManager.Configurations.Identity
                        .MaximumNumberOfAllowedForgotPasswordSms;
                    var failedResult = await _pageDialogService.DisplayAlertAsync(null,
                        string.Format(resetPasswordErrorCode, mumOfTempResets, phoneNumber),
                        contactSupport, dismiss);
                    // DisplayAlertAsync returns true for the accept button, which here is
                    // contactSupport. Dismiss does nothing.
                    if (failedResult) await Launcher.OpenAsync(new Uri(phoneNumberProtocolLink));
                }
                else
                {
                    // On any other code the countdown restarts from the full configured duration
                    // before the success alert appears.
                    ResetRemainingTime();
                    await _pageDialogService.DisplayAlertAsync(null, successMessageForgotPassword,
                        Core.FE.XAM.Resources.AppResource.ok);
                }
            }
        }

        private void ExecuteFlipPasswordVisibilityCommand()
        {
            IsPasswordHidden = !IsPasswordHidden;
        }

        #endregion Methods

        #region Overrides

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Missing parameters leave the current values unchanged.
            if (parameters.TryGetValue("UserCountry", out UserCountry userCountry))
            {
                UserCountry = userCountry;
            }

            if (parameters.TryGetValue("PhoneNumber", out string phoneNumber))
            {
                PhoneNumber = phoneNumber;
            }

            // ResetRemainingTime reads the block duration from this configuration group.
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (ValidatePhoneNumber(PhoneNumber))
            {
                ResetRemainingTime();
            }
            else
            {
                // With no usable phone number no countdown starts, so only a null is emitted.
                RemainingTime = Observable.Return(default(TimeSpan?));
            }

            _nativeService.HideKeyboard();
        }

        #endregion Overrides
    }
}
