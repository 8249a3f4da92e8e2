/*
 * View model for the login page: it fills the country, the username and the role from navigation
 * parameters, then stored user settings, then a configured default, and strips any dial code from
 * a pre-filled number. Login, sign-up, forgot-password, country-picker and skip commands route to
 * other pages or pop-ups from what the user entered and what the server returns. Results that
 * should be fetched once, the default country and the app-version check, are kept in the shared
 * StateManager singleton under fixed string keys. The forgot-password flow replaces RemainingTime
 * with a new countdown observable after each send.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed partial class LoginPageViewModel : Core.FE.XAM.ViewModels.Reactive.ReactivePageViewModel
    {
        #region -- Private helper methods --
        public static async Task<(Country defaultCountry, UserCountry defaultUserCountry)> GetDefaultCountry(IConfigurationsManager configurationsManager, ICountryService countryService, bool @override = false)
        {
            // If the country was already retreived, return it without it being retreieved again
            if (!@override)
            {
                // Both cache entries must be present to skip the fetch. If only one is set, both
                // are fetched and overwritten.
                if (StateManager.Instance.GetItem("Country") is Country country
                    && StateManager.Instance.GetItem("UserCountry") is UserCountry userCountry)
                {
                    return (country, userCountry);
                }
            }

            var configurationsTask = configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
            var countriesTask = countryService.GetCountries();
            var userCountriesTask = countryService.GetAllCountries();

            // Configurations must be loaded before Identity.DefaultCountry is read below.
            await configurationsTask;
            var countriesResponse = await countriesTask;
            var userCountriesResponse= await userCountriesTask;

            string defaultCountryCode = configurationsManager.Configurations.Identity.DefaultCountry;
            var defaultCountry = countriesResponse.Data.First(currentCountry => currentCountry.CountryCode.StartsWith(defaultCountryCode, StringComparison.InvariantCultureIgnoreCase));
            var defaultUserCountry = userCountriesResponse.Data.AllCountries.First(currentUserCountry => currentUserCountry.CountryCode.StartsWith(defaultCountryCode, StringComparison.InvariantCultureIgnoreCase));

            StateManager.Instance.SetItem("Country", defaultCountry);
            StateManager.Instance.SetItem("UserCountry", defaultUserCountry);

            return (defaultCountry, defaultUserCountry);
        }

        /// <summary>
        /// Makes sure the Identity configuration is loaded, then returns the contact phone and a
        /// tel: URI for it. A number "123" gives "tel:123".
        /// </summary>
        private async Task<(string phone, string phoneNumberProtocolLink)> GetSetContactUsPhone()
        {
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

            var contactUsPhone = _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;

            return (contactUsPhone, $"tel:{contactUsPhone}");
        }

        #endregion

        #region -- Public static helper methods --

        /// <summary>
        /// Runs the server version check at most once while the "ApplicationVersionIsChecked"
        /// StateManager key is set. A forced update is thrown as a BusinessException inside the
        /// try, so its own catch hands it to ExceptionsHandler. An optional update shows a dialog,
        /// and confirming opens the store and then closes the app.
        /// </summary>
        public static async Task CheckApplicationVersion(INavigationService navigationService, IPageDialogService pageDialogService, IApplicationManager applicationManager, INativeService nativeService, IIdentityService identityService)
        {
            var applicationVersionIsChecked = StateManager.Instance.GetItem("ApplicationVersionIsChecked");

            // Any non-null value counts as checked, not only true.
            if (applicationVersionIsChecked is not null)
            {
                return;
            }

            try
            {
                var data = await identityService.CheckApplicationVersion();
                var applicationVersionResponse = data;

                if (!applicationVersionResponse.Data.IsLatest)
                {
                    if (applicationVersionResponse.Data.ForceUpdate)
                    {
                        throw new Core.FE.XAM.Exceptions.BusinessException((int)SuccessCode.UpdateAppStoreVersionUsingLink) { ErrorTitle = applicationManager.Name };
                    }
                    else
                    {
                        var confirmed = await pageDialogService.DisplayAlertAsync(default, AppResource.newUpdateAvailable, AppResource.updateNow, AppResource.dismiss);

                        if (confirmed)
                        {
                            await nativeService.OpenStore();
                            nativeService.CloseApp();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Core.FE.XAM.Utilities.ExceptionsHandler.Handle(ex, navigationService, pageDialogService);
            }

            // Reached after success and after a handled exception, so a failed check is not
            // retried while the key stays set.
            StateManager.Instance.SetItem("ApplicationVersionIsChecked", true);
        }
        #endregion

        #region -- Private helper methods --
        /// <summary>
        /// Logs in with the full number, dial code first: dial code "+1" and entered "5550100" give
        /// "+15550100". The success code picks the next page. Codes not listed fall out of the
        /// switch and the user stays on this page.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            var username = $"{UserCountry.DialCode}{UsernameOrPhoneNumberOrEmail.Value}";
            var (loginStatus, loginResponse) = await _loginManager.Login(username, UserCountry.CountryCode, Password.Value, UserRole);

            switch (loginResponse.SuccessCode)
            {
                case (int)SuccessCode.PhoneNumberNotVerified:
                case (int)SuccessCode.ResetPasswordRequired:
                    // The SMS goes to the same full number that is then passed to the verify page.
                    await _identityService.SendVerificationSms2(username, UserCountry.CountryCode);

                    await NavigationService.NavigateAsync("Identity_VerifyPhone", new NavigationParameters
                    {
                        { "PhoneNumber", username },
                        { "UserCountry", UserCountry }
                    });

                    break;

                case (int)SuccessCode.AcceptTermsAndConditionRequired:
                case (int)SuccessCode.LoginSuccessfully:
                case (int)SuccessCode.ChangePasswordRequired:
                case (int)SuccessCode.SendAdminSmsPasswordSuccessfully:
                    // The chosen dial code and flag are saved before any branching, so they
                    // persist whichever page comes next.
                    var userSettings = await _userSettingsManager.GetSettings();

                    // Updating the user's country and phone number settings
                    userSettings.SelectedDialCode = UserCountry.DialCode;
                    userSettings.SelectedFlag = UserCountry.Flag;

                    await _userSettingsManager.UpdateProfile(userSettings);

                    // Order matters: terms acceptance is checked first, then a required password
                    // change, and only then role routing.
                    if (!userSettings.IsTermsAccepted)
                    {
                        await NavigationService.NavigateAsync("Dalberex_AcceptTerms", new NavigationParameters
                        {
                            { "TermsAndConditionMode", TermsAndConditionMode.FromLogin },
                            { "UserRole", userSettings.UserRole }
                        });
                    }
                    else if (userSettings.IsChangePasswordRequired)
                    {
                        await NavigationService.NavigateAsync("Identity_ChangePassword", new NavigationParameters
                        {
                            { "ChangePasswordPageMode", ChangePasswordPageMode.FromLogin },
                            { "CurrentPassword", Password.Value }
                        });
                    }
                    else
                    {
                        // The role pop-up appears when the login returned no role or the stored
                        // role is neither CarOwner nor Driver. A chosen role is saved to the
                        // profile before navigating.
                        if (loginStatus == Managers.LoginManager.LoginStatus.SuccessWithoutUserRole || userSettings.UserRole is not (Common.Enums.UserRole.CarOwner or Common.Enums.UserRole.Driver))
                        {
                            // Selecting the user's role
                            var selectedUserRole = await _popUpService.ShowResultPopUpAsync<UserRole?>("Identity_SelectUserRolePopUp");

                            if (selectedUserRole.HasValue)
                            {
                                userSettings.UserRole = selectedUserRole.Value;

                                await _userSettingsManager.UpdateProfile(userSettings);
                            }
                            else
                            {
                                // A dismissed pop-up returns null, and this break leaves the outer
                                // switch with no navigation.
                                break;
                            }
                        }

                        switch (userSettings.UserRole)
                        {
                            case Common.Enums.UserRole.CarOwner:
                                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                                break;

                            case Common.Enums.UserRole.Driver:
                                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                                break;

                            // Reached when the pop-up returns a role other than CarOwner or
                            // Driver.
                            default: throw new InvalidEnumArgumentException(nameof(userSettings.UserRole), (int)userSettings.UserRole, typeof(UserRole));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// UserCountry is always passed. UserRole is passed only when set, and Username only when
        /// it is not blank.
        /// </summary>
        private async Task ExecuteGoToSignUpCommand()
        {
            NavigationParameters parameters = new NavigationParameters();

            if (UserRole.HasValue)
            {
                parameters.Add("UserRole", UserRole.Value);
            }

            parameters.Add("UserCountry", UserCountry);

            if (!string.IsNullOrWhiteSpace(UsernameOrPhoneNumberOrEmail.Value))
            {
                parameters.Add("Username", UsernameOrPhoneNumberOrEmail.Value);
            }

            await NavigationService.NavigateAsync("Identity_ContinueSignUpPage", parameters);
        }

        private async Task ExecuteForgotPasswordCommand()
        {
            // The pop-up result is a nullable tuple. A null result or continueResetFlow false ends
            // the method without changes.
            var forgotPasswordResult = await _popUpService.ShowResultPopUpAsync<(bool continueResetFlow, UserCountry newSelectedCountry, string newUsername)?>("Identity_SendForgotPasswordPopUp", new NavigationParameters
            {
                { "UserCountry", UserCountry },
                { "PhoneNumber", UsernameOrPhoneNumberOrEmail.Value }
            });

            var continueResetFlow = forgotPasswordResult?.continueResetFlow ?? false;
            if (continueResetFlow)
            {
                // The country and number edited in the pop-up replace the page's values before
                // they are used below.
                UserCountry = forgotPasswordResult.Value.newSelectedCountry;
                UsernameOrPhoneNumberOrEmail.Value = forgotPasswordResult.Value.newUsername;

                // Once the limit has been hit, later attempts skip the server and open the dialler
                // at the support number straight away.
                if (MaxNumOfResetsReached)
                {
                    var (phone, phoneNumberProtocolLink) = await GetSetContactUsPhone();

                    await Launcher.OpenAsync(new Uri(phoneNumberProtocolLink));
                }
                else
                {
                    // Sent as dial code plus number, the same form that login uses.
                    var sendForgotPasswordResponse = await _identityService.SendForgotPassword(UserCountry.DialCode + UsernameOrPhoneNumberOrEmail.Value);

                    switch (sendForgotPasswordResponse.SuccessCode)
                    {
                        case (int)SuccessCode.MaxNumberOfForgotPasswordSmsAllowed:
                            // The countdown is replaced by a sequence that emits a single null, so
                            // no remaining time is reported.
                            MaxNumOfResetsReached = true;
                            RemainingTime = Observable.Return((TimeSpan?)default);

                            var (phone, phoneNumberProtocolLink) = await GetSetContactUsPhone();

                            // The message is built from the configured maximum SMS count and the
                            // support phone. The dialler opens only when the user confirms.
                            var openUrlConfirmed = await _pageDialogService.DisplayAlertAsync(default, string.Format(AppResource.resetPasswordErrorCode, _configurationsManager.Configurations.Identity.MaximumNumberOfAllowedForgotPasswordSms, phone), AppResource.contactSupport, AppResource.dismiss);
                            if (openUrlConfirmed)
                            {
                                await Launcher.OpenAsync(new Uri(phoneNumberProtocolLink));
                            }
                            break;

                        default:
                            // Countdown example: a value of 2 gives fullDuration 120 s. Interval
                            // emits 0, 1, 2 and so on, and TakeWhile keeps n up to 119, giving 120
                            // ticks. Select maps n to 120 − (n+1) seconds, so the ticks read 119
                            // s, 118 s and on down to 1 s. The last tick computes zero, which is
                            // not greater than zero, so it emits null. The observable is cold: the
                            // timer starts only when something subscribes, and each subscriber
                            // gets its own timer.
                            var blockReSendTime = _configurationsManager.Configurations.Identity.DurationToBlockReSendSmsInMinutes; // minutes
                            // The TimeSpan constructor takes days, hours, minutes and seconds, so
                            // the configured value is read as minutes.
                            var fullDuration = new TimeSpan(0, 0, blockReSendTime, 0);

                            RemainingTime = Observable.Interval(TimeSpan.FromSeconds(1))
                                .TakeWhile(secondsPassed => secondsPassed + 1 <= fullDuration.TotalSeconds)
                                .Select(secondsPassed => fullDuration.Subtract(TimeSpan.FromSeconds(secondsPassed + 1)) is var remainingTime && remainingTime > TimeSpan.Zero ? remainingTime : (TimeSpan?)default)
                                .ObserveOn(RxApp.MainThreadScheduler);

                            // Navigation happens right away and does not wait for the countdown.
                            await NavigationService.NavigateAsync("Identity_EnterTempPassword", new NavigationParameters
                            {
                                { "UserCountry", UserCountry },
                                { "PhoneNumber", UsernameOrPhoneNumberOrEmail.Value }
                            });
                            break;
                    }
                }
            }
        }

        private async Task ExecuteGoToChooseCountryCommand()
        {
            // A cancelled pop-up returns null and leaves the current country unchanged.
            var selectedUserCountry = await _popUpService.ShowResultPopUpAsync<UserCountry>("Identity_SelectCountryPopUp");
            if (selectedUserCountry is not null)
            {
                UserCountry = selectedUserCountry;
            }
        }

        private async Task ExecuteSkipCommand()
        {
            // The absolute path starting with "/" replaces the navigation stack with driver home.
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
            return;
        }

        private void ExecuteFlipPasswordVisibilityCommand()
        {
            IsPasswordHidden = !IsPasswordHidden;
        }

        /// <summary>
        /// Runs the required-field command first, which builds a fresh command from the property
        /// below on each access, and then returns the object's own Validate result.
        /// </summary>
        private bool ValidateUsernameOrPhoneNumberOrEmail()
        {
            ValidateUsernameOrPhoneNumberOrEmailCommand.TryExecuteCommand();
            return UsernameOrPhoneNumberOrEmail.Validate();
        }

        private bool ValidatePassword()
        {
            ValidatePasswordCommand.TryExecuteCommand();
            return Password.Validate();
        }

        /// <summary>
        /// The result comes from the validators on the current property values, not from the
        /// parameters. Because of &amp;&amp;, the password is not validated when the username
        /// fails.
        /// </summary>
        private bool CanLogin(string usernameOrPhoneNumberOrEmail, string password)
        {
            return ValidateUsernameOrPhoneNumberOrEmail() && ValidatePassword();
        }
        #endregion

        #region -- Overrides --
        /// <summary>
        /// Order of precedence for each value is navigation parameter, then stored user settings,
        /// then the default country. Settings are fetched lazily, at most once, and only if some
        /// branch needs them. The default-country task starts first so it overlaps the other
        /// awaits.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            var defaultCountryTask = GetDefaultCountry(_configurationsManager, _countryService);

            if (parameters.TryGetValue("HasBackButton", out bool hasBackButton))
            {
                IsBackVisible = hasBackButton;
            }

            AsyncLazy<UserSettings> lazyUserSettingsTask = new(async () => await _userSettingsManager.GetSettings());

            if (parameters.TryGetValue("UserCountry", out UserCountry userCountry))
            {
                UserCountry = userCountry;
            }
            else
            {
                var userSettings = await lazyUserSettingsTask;

                if (!string.IsNullOrWhiteSpace(userSettings.CountryCode))
                {
                    var userCountriesResponse = await _countryService.GetAllCountries();
                    // The match is exact and ignores case, unlike the prefix match in
                    // GetDefaultCountry. An unknown stored code makes First throw.
                    UserCountry = userCountriesResponse.Data.AllCountries.First(uc => uc.CountryCode.Equals(userSettings.CountryCode, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    var (_, defaultUserCountry) = await defaultCountryTask;

                    UserCountry = defaultUserCountry;
                }
            }

            // "Username" takes priority over "PhoneNumber", and both take priority over the stored
            // user name.
            if (parameters.TryGetValue("Username", out string username))
            {
                UsernameOrPhoneNumberOrEmail.Value = username;
            }
            else if (parameters.TryGetValue("PhoneNumber", out string phoneNumber))
            {
                UsernameOrPhoneNumberOrEmail.Value = phoneNumber;
            }
            else
            {
                var userSettings = await lazyUserSettingsTask;

                if (!string.IsNullOrWhiteSpace(userSettings.UserName))
                {
                    UsernameOrPhoneNumberOrEmail.Value = userSettings.UserName;
                }
            }

            if (parameters.TryGetValue("UserRole", out UserRole userRole))
            {
                UserRole = userRole;
            }
            else
            {
                var userSettings = await lazyUserSettingsTask;

                // Only CarOwner or Driver is taken from settings. Otherwise UserRole keeps its
                // current value, null on a new instance.
                if (userSettings.UserRole is Common.Enums.UserRole.CarOwner or Common.Enums.UserRole.Driver)
                {
                    UserRole = userSettings.UserRole;
                }
            }

            // Trims a stored full number back to the local part so the dial code is not added
            // twice at login. For example, "+447700900123" with dial code "+44" becomes
            // "447700900123" after removing "+", then "7700900123". Only the leading "+" and a
            // dial-code prefix are removed. Text that starts with neither is left unchanged.
            if (!string.IsNullOrWhiteSpace(UsernameOrPhoneNumberOrEmail.Value))
            {
                if (UsernameOrPhoneNumberOrEmail.Value.StartsWith("+", StringComparison.Ordinal))
                {
                    UsernameOrPhoneNumberOrEmail.Value = UsernameOrPhoneNumberOrEmail.Value[1..UsernameOrPhoneNumberOrEmail.Value.Length];
                }

                var dialCode = UserCountry.DialCode.TrimStart('+');
                if (UsernameOrPhoneNumberOrEmail.Value.StartsWith(dialCode, StringComparison.Ordinal))
                {
                    UsernameOrPhoneNumberOrEmail.Value = UsernameOrPhoneNumberOrEmail.Value[dialCode.Length..UsernameOrPhoneNumberOrEmail.Value.Length];
                }
            }

            // Awaited even when its result was not used, so the cache is filled and any failure
            // surfaces before initialization completes.
            await defaultCountryTask;
        }
        #endregion

        #region -- Public properties --

        [Reactive] public bool IsBackVisible { get; set; } = false;
        [Reactive] public UserRole? UserRole { get; set; }
        [Reactive] public UserCountry UserCountry { get; set; }
        /// <summary>
        /// Holds the entered text plus validation state. It is read by login, sign-up and
        /// forgot-password, and by the required-field validator.
        /// </summary>
        [Reactive] public ValidatableObject<string> UsernameOrPhoneNumberOrEmail { get; set; } = new ValidatableObject<string>();
        [Reactive] public ValidatableObject<string> Password { get; set; } = new ValidatableObject<string>();
        [Reactive] public bool IsPasswordHidden { get; set; } = true;
        /// <summary>
        /// Set once the server reports the SMS limit. Afterwards, forgot-password goes straight to
        /// the support dialler.
        /// </summary>
        [Reactive] public bool MaxNumOfResetsReached { get; set; }
        /// <summary>
        /// Replaced with a new observable on each forgot-password send, never modified in place.
        /// </summary>
        [Reactive] public IObservable<TimeSpan?> RemainingTime { get; set; }

        [ObservableAsProperty] public string Counter { get; }
        [ObservableAsProperty] public bool ResendEnabled { get; }
        [ObservableAsProperty] public bool ShowTimer { get; }

        #endregion

        #region -- ICommands --

        /// <summary>
        /// Expression-bodied, so each read builds a new command bound to the current property
        /// object.
        /// </summary>
        public ICommand ValidateUsernameOrPhoneNumberOrEmailCommand => new RequiredValidationCommand<string>(UsernameOrPhoneNumberOrEmail, AppResource.mobileNumber);
        public ICommand ValidatePasswordCommand => new RequiredValidationCommand<string>(Password, AppResource.password);

        #endregion

        #region -- ReactiveCommands --

        public ReactiveCommand<Unit, Unit> GoToChooseCountryCommand { get; }
        public ReactiveCommand<Unit, Unit> SkipCommand { get; }
        public ReactiveCommand<Unit, Unit> ForgotPasswordCommand { get; }
        public ReactiveCommand<Unit, Unit> LoginCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToSignUpCommand { get; }
        public ReactiveCommand<Unit, Unit> FlipPasswordVisibilityCommand { get; }

        #endregion

        #region -- Fields --

        private readonly IPageDialogService _pageDialogService;
        private readonly IPopUpService _popUpService;
        readonly IExceptionHandler _exceptionHandler;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICountryService _countryService;
        private readonly IIdentityService _identityService;
        private readonly ILoginManager _loginManager;
        private readonly string _phoneCharacters;
        private readonly bool _loginWithSocialsEnabled;
        private readonly bool _signUpEnabled;

        #endregion
    }
}
