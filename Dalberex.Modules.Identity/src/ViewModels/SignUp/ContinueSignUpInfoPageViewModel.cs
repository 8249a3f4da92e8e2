/*
 * Collects and submits the details for the second sign-up step, which are country, phone number,
 * names, role, password and an optional referral code. InitializeAsync fills these fields from
 * navigation parameters or from defaults. Each field has a validation command and a private
 * Validate helper. The sign-up command asks for confirmation when no referral code is given. It
 * then builds the request, posts it, reports the new user to the analytics trackers and, on an
 * accepted success code, logs in and opens the role's home page. The other commands open pop-ups,
 * toggle password visibility, show static HTML documents in the user's language or dial the
 * support number.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Segment;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Helpers;
using Dalberex.Common.Extensions;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Settings;
using Dalberex.Modules.Identity.Extensions;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.Views.Login;
using EnumsNET;
using Xamarin.Essentials;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Views;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Segment.Model;
using DictionaryExtensions = Core.FE.XAM.Extensions.DictionaryExtensions;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    public sealed partial class ContinueSignUpInfoPageViewModel : ReactivePageViewModel
    {
        #region Module Private Fields

        /// <summary>
        /// Injected collaborators, read-only after construction; the sign-up command uses the
        /// identity, login, user-settings and tracker services in that order.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;
        private readonly IPopUpService _popUpService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IFacebookTracker _facebookTracker;
        private readonly IFirebaseTracker _firebaseTracker;
        private readonly ICountryService _countryService;
        private readonly IIdentityService _identityService;
        private readonly ILoginManager _loginManager;

        #endregion

        #region Constructors

        #endregion

        #region Module Private Properties

        #endregion

        #region ViewModel's Properties

        /// <summary>
        /// The selected country, whose CountryCode goes into the request and login call and whose
        /// DialCode and Flag are saved after a successful sign-up.
        /// </summary>
        [Reactive]
        public UserCountry UserCountry { get; set; }

        [Reactive]
        public ValidatableObject<string> PhoneNumber { get; set; }

        [Reactive]
        public ValidatableObject<string> FirstName { get; set; }

        [Reactive]
        public ValidatableObject<string> LastName { get; set; }

        /// <summary>
        /// Nullable so that "no role chosen yet" can be told apart from a real role;
        /// ValidateUserRoleCommand relies on this to require a selection.
        /// </summary>
        [Reactive]
        public ValidatableObject<UserRole?> UserRole { get; set; }

        [Reactive]
        public ValidatableObject<string> Password { get; set; }

        [Reactive]
        public ValidatableObject<string> PasswordRetype { get; set; }

        [Reactive]
        public ValidatableObject<string> ReferralCode { get; set; }

        /// <summary>
        /// Flipped by FlipPasswordVisibilityCommand; the view binds to it to mask or reveal the
        /// password text.
        /// </summary>
        [Reactive]
        public bool IsPasswordHidden { get; set; }

        [Reactive]
        public bool IsPasswordRetypeHidden { get; set; }

        [Reactive]
        public bool IsTermsAgreedOn { get; set; }

        /// <summary>
        /// Captured once in InitializeAsync, so it does not follow later culture changes while the
        /// page is open.
        /// </summary>
        [Reactive]
        public bool IsRightToLeft { get; set; }

        /// <summary>
        /// Read-only; ReactiveUI.Fody backs it with an observable, so setting it by hand is not
        /// possible.
        /// </summary>
        [ObservableAsProperty]
        public bool IsUserRoleChosen { get; }

        [ObservableAsProperty]
        public string UserRoleText { get; }

        #endregion

        #region Commands Declaration

        #region Validate Commands
        /// <summary>
        /// An expression-bodied getter, so every read builds a new command bound to whatever
        /// PhoneNumber object the property holds at that moment.
        /// </summary>
        public ICommand ValidatePhoneNumberCommand => new PhoneNumberValidationCommand<string>(this.PhoneNumber);

        public ICommand ValidateFirstNameCommand => new TextOnlyValidationCommand<string>(this.FirstName, AppResource.firstName);

        public ICommand ValidateLastNameCommand => new TextOnlyValidationCommand<string>(this.LastName, AppResource.lastName);

        /// <summary>
        /// Uses the nullable-aware required rule, so a null role fails validation while any enum
        /// value passes.
        /// </summary>
        public ICommand ValidateUserRoleCommand => new RequiredNullableValidationCommand<UserRole>(this.UserRole, AppResource.chooseYoureMode);

        public ICommand ValidatePasswordCommand => new PasswordValidationCommand<string>(this.Password);

        /// <summary>
        /// Takes both fields so the retyped value can be compared with Password.
        /// </summary>
        public ICommand ValidatePasswordRetypeCommand => new PasswordRetypeValidationCommand<string>(this.PasswordRetype, this.Password);
        #endregion

        public ReactiveCommand<Unit, Unit> GoToChooseCountryCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> GoToChooseUserRoleCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> FlipPasswordVisibilityCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> FlipPasswordRetypeVisibilityCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToTermsAndConditionsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToDriversSupplementalTermsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToOwnersSupplementalTermsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToSupplementalTermsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToPrivacyPolicyCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> NavigateToInsurancePolicyCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> SignUpCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> CallUsCommand { get; private set; }

        #endregion

        #region Commands Execution

        /// <summary>
        /// Opens the country picker pop-up. The pattern match keeps the current country when the
        /// pop-up returns null or something that is not a UserCountry, for example on cancel.
        /// </summary>
        private async Task ExecuteGoToChooseCountryCommand()
        {
            if (await this._popUpService.ShowResultPopUpAsync<UserCountry>("Identity_SelectCountryPopUp") is UserCountry userCountry)
            {
                UserCountry = userCountry;
            }
        }

        /// <summary>
        /// A cancelled role pop-up yields null, and HasValue keeps the previously chosen role in
        /// that case.
        /// </summary>
        private async Task ExecuteGoToChooseUserRoleCommand()
        {
            var result = await this._popUpService.ShowResultPopUpAsync<UserRole?>("Identity_SelectUserRoleForSignUpPopUp");
            if (result.HasValue)
                this.UserRole.Value = result;
        }

        private void ExecuteFlipPasswordVisibilityCommand()
        {
            IsPasswordHidden = !IsPasswordHidden;
        }

        private void ExecuteFlipPasswordRetypeVisibilityCommand()
        {
            IsPasswordRetypeHidden = !IsPasswordRetypeHidden;
        }

        /// <summary>
        /// Chooses the Arabic or English document from the current culture's text direction at the
        /// moment the command runs, then opens the shared HTML viewer page with a title and URL.
        /// The other static-document commands below follow the same pattern.
        /// </summary>
        private async Task ExecuteNavigateToTermsAndConditionsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.termsAndConditions },
                    { "Url", "http://mobileapp.example:60/Terms_Conditions_Ar.htm" }
                });
            }
            else
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.termsAndConditions },
                    { "Url", "http://mobileapp.example:60/Terms_Conditons_En.htm" }
                });
            }
        }

        private async Task ExecuteNavigateToDriversSupplementalTermsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.supplementalTermsDryvers },
                    { "Url", "http://mobileapp.example:60/Renter_Suplementary_Ar.htm" }
                });
            }
            else
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.supplementalTermsDryvers },
                    { "Url", "http://mobileapp.example:60/Renter_Suplementary_En.htm" }
                });
            }
        }

        private async Task ExecuteNavigateToOwnersSupplementalTermsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.supplementalTermsOwners },
                    { "Url", "http://mobileapp.example:60/Owner_Suplementary_Ar.htm" }
                });
            }
            else
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.supplementalTermsOwners },
                    { "Url", "http://mobileapp.example:60/Owner_Suplementary_En.htm" }
                });
            }
        }

        /// <summary>
        /// Picks the role-specific terms command and returns its Execute observable so the caller
        /// observes that navigation. Company, PartnerAdmin and a null role produce a single Unit
        /// without navigating. Any other enum value throws InvalidEnumArgumentException carrying
        /// its integer value.
        /// </summary>
        private IObservable<Unit> ExecuteNavigateToSupplementalTermsCommand()
        {
            if (this.UserRole.Value is UserRole userRole)
            {
                switch (userRole)
                {
                    case Dalberex.Common.Enums.UserRole.CarOwner:
                        return this.NavigateToOwnersSupplementalTermsCommand.Execute();
                    case Dalberex.Common.Enums.UserRole.Driver:
                        return this.NavigateToDriversSupplementalTermsCommand.Execute();
                    case Dalberex.Common.Enums.UserRole.Company:
                        return Observable.Return(Unit.Default);
                    case Dalberex.Common.Enums.UserRole.PartnerAdmin:
                        return Observable.Return(Unit.Default);
                    default:
                        throw new InvalidEnumArgumentException(nameof(this.UserRole), (int)this.UserRole.Value, typeof(UserRole));
                }
            }

            return Observable.Return(Unit.Default);
        }

        private async Task ExecuteNavigateToPrivacyPolicyCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.privacyPolicy },
                    { "Url", "http://mobileapp.example:60/Privacy_Policy_Ar.htm" }
                });
            }
            else
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.privacyPolicy },
                    { "Url", "http://mobileapp.example:60/Privacy_Policy_En.htm" }
                });
            }
        }

        private async Task ExecuteNavigateToInsurancePolicyCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.privacyPolicy },
                    { "Url", "http://mobileapp.example:60/Insurance_Policy_Ar.htm" }
                });
            }
            else
            {
                await this.NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer", new NavigationParameters
                {
                    { "Title", AppResource.privacyPolicy },
                    { "Url", "http://mobileapp.example:60/Insurance_Policy_En.htm" }
                });
            }
        }

        /// <summary>
        /// Performs the full sign-up. It first asks for confirmation when the referral code is
        /// blank, then builds the request, sends it and tracks it. For accepted codes it logs in
        /// and resets navigation to the role's home. Validation of the fields is not done here, so
        /// the values are read as they stand.
        /// </summary>
        private async Task ExecuteSignUpCommand()
        {
            if (string.IsNullOrWhiteSpace(this.ReferralCode.Value))
            {
                var result = await this._pageDialogService.DisplayAlertAsync(AppResource.noReferralCodeTitle,
                    AppResource.noReferralCodeQuestion, Dalberex.Common.Resources.AppResource.yes, Dalberex.Common.Resources.AppResource.no);

                // The user answered "no" to continuing without a referral code, so the command
                // ends here and the form stays as filled.
                if (!result)
                {
                    return;
                }
            }

            // Names are lower-cased before title-casing so mixed input is normalised, for example
            // "mARIA dE" becomes "Maria De". Email is sent as an empty string.
            var signUpRequest = new SignUpRequest
            {
                FirstName = CultureManager.CurrentCulture.TextInfo.ToTitleCase(this.FirstName.Value.ToLower()),
                LastName = CultureManager.CurrentCulture.TextInfo.ToTitleCase(this.LastName.Value.ToLower()),
                Email = string.Empty,
                PhoneNumber = this.PhoneNumber.Value,
                CountryCode = this.UserCountry.CountryCode,
                Password = this.Password.Value
            };

            // The referral code is set only when non-blank, so a whitespace-only entry is never
            // sent.
            if (!string.IsNullOrWhiteSpace(this.ReferralCode.Value))
            {
                signUpRequest.InvitationReferralCode = this.ReferralCode.Value;
            }

            // Set the UserRole from Enum => String acceptable for the API.
            string routeHome;
            // Only Driver and CarOwner can sign up here. Each one sets the home route and the
            // API's role text, which is the enum member's Description.
            if (this.UserRole.Value == Dalberex.Common.Enums.UserRole.Driver)
            {
                routeHome = "Dalberex_DriverHome";

                signUpRequest.UserRole = Dalberex.Common.Enums.UserRole.Driver.AsString(EnumFormat.Description);
            }
            else if (this.UserRole.Value == Dalberex.Common.Enums.UserRole.CarOwner)
            {
                routeHome = "Dalberex_CarOwnerHome";

                signUpRequest.UserRole = Dalberex.Common.Enums.UserRole.CarOwner.AsString(EnumFormat.Description);
            }
            else
            {
                // Any other role, including null, ends the command silently after the referral
                // prompt, without a request.
                return;
            }

            // The response's Data is read below without a success check, so tracking runs before
            // the SuccessCode switch decides what follows.
            var response = await this._identityService.SignUp2(signUpRequest);

            //new for segment
            var traits = new Properties
            {
                { "UserID", response.Data.UserId ?? "" },
                { "Name", $"{signUpRequest.FirstName}{' '}{signUpRequest.LastName}" },
                { "Phone Number", signUpRequest.PhoneNumber },
                { "Phone", signUpRequest.PhoneNumber },
                { "Email", signUpRequest.Email },
                { "Referral Code", signUpRequest.InvitationReferralCode },
                { "User Role", this.UserRole.Value.ToHumanReadableString() },
                { "Role", this.UserRole.Value.ToHumanReadableString() },
            };
            // Sends the traits to Segment under the returned user id. Name joins the title-cased
            // parts with one space, for example "Maria De".
            Analytics.Client.Identify(response.Data.UserId, DictionaryExtensions.Flatten(traits), Settings.SegmentContext);
            
            //New For Facebook
            this._facebookTracker.Track(response.Data.UserId, "SignUp", new Properties
            {
                { "User Role", this.UserRole.Value.ToHumanReadableString() },
            });

            //New For Firebase
            this._firebaseTracker.Track(response.Data.UserId, "SignUp", new Properties
            {
                { "User Role", this.UserRole.Value.ToHumanReadableString() },
            });
            // Only these success codes lead to auto-login and navigation. For any other code the
            // command ends after tracking and the user stays on this page.
            switch (response.SuccessCode)
            {
                case 0:
                case 101:
                case 103:
                case 190:
                case 191:
                    // Auto Login
                    await this._loginManager.Login(
                        this.PhoneNumber.Value,
                        this.UserCountry.CountryCode,
                        this.Password.Value,
                        this.UserRole.Value);

                    // Settings are read after login and written back with the chosen country's
                    // dial code and flag, so the next visit preselects this country.
                    var userSettings = await this._userSettingsManager.GetSettings();

                    userSettings.SelectedDialCode = UserCountry.DialCode;
                    userSettings.SelectedFlag = UserCountry.Flag;

                    await this._userSettingsManager.UpdateProfile(userSettings);

                    // Navigate to home page
                    await this.NavigationService.NavigateAsync($"/NavigationPage/{routeHome}");
                    // The route starts with "/", so Prism resets the navigation stack and the
                    // sign-up pages cannot be reached with Back.
                    break;
            }
        }

        /// <summary>
        /// Loads the Identity configuration group before reading the support number from it. It
        /// then passes a tel: URI to Xamarin.Essentials Launcher, which hands it to the system's
        /// dialer.
        /// </summary>
        private async Task ExecuteCallUsCommand()
        {
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);

            var uri = $"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}";

            await Launcher.OpenAsync(new Uri(uri));
        }
        #endregion

        #region Module Private methods

        /// <summary>
        /// Runs the field's validation command first and then returns the field's own Validate
        /// result. The helpers below pair each field with its command in the same way.
        /// </summary>
        private bool ValidatePhoneNumber()
        {
            this.ValidatePhoneNumberCommand.TryExecuteCommand();
            return this.PhoneNumber.Validate();
        }

        private bool ValidateFirstName()
        {
            this.ValidateFirstNameCommand.TryExecuteCommand();
            return this.FirstName.Validate();
        }

        private bool ValidateLastName()
        {
            this.ValidateLastNameCommand.TryExecuteCommand();
            return this.LastName.Validate();
        }

        private bool ValidateUserRole()
        {
            this.ValidateUserRoleCommand.TryExecuteCommand();
            return UserRole.Validate();
        }

        private bool ValidatePassword()
        {
            this.ValidatePasswordCommand.TryExecuteCommand();
            return Password.Validate();
        }

        private bool ValidatePasswordRetype()
        {
            this.ValidatePasswordRetypeCommand.TryExecuteCommand();
            return PasswordRetype.Validate();
        }

        #endregion

        #region Module Overrides

        /// <summary>
        /// Seeds the form from navigation parameters after the base initialisation.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            if (parameters.TryGetValue("PhoneNumber", out string phoneNumber))
            {
                this.PhoneNumber.Value = phoneNumber;
            }

            // Runs after the PhoneNumber check, so when both parameters arrive Username wins.
            if (parameters.TryGetValue("Username", out string username))
            {
                this.PhoneNumber.Value = username;
            }

            if (parameters.TryGetValue("UserCountry", out UserCountry userCountry))
            {
                this.UserCountry = userCountry;
            }
            else
            {
                // Without a UserCountry parameter, the country comes from the login page's shared
                // default-country lookup. Only the second element of the returned tuple is used.
                var (_, newUserCountry) = await ViewModels.Login.LoginPageViewModel
                    .GetDefaultCountry(this._configurationsManager, this._countryService, false);

                this.UserCountry = newUserCountry;
            }

            // A role passed in preselects it, and GoToChooseUserRoleCommand can still change it.
            if (parameters.TryGetValue("UserRole", out UserRole userRole))
            {
                this.UserRole.Value = userRole;
            }

            this.IsRightToLeft = CultureManager.CurrentCulture.TextInfo.IsRightToLeft;
        }

        #endregion

        #region Event methods

        #endregion
    }
}
