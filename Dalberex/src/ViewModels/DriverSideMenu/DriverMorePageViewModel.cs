/*
 * View model for a driver's side-menu "more" page: it loads the stored user settings, turns them
 * into display state, and exposes navigation, language, account-switch and logout commands. On
 * initialization the settings are read into UserSettings. ReactiveUI pipelines built in the
 * constructor derive the role, guest flag, name, phone, picture and owner flag from those
 * settings, and derive the document-expired flag from DriverProfile. Each change of IsActive
 * raises IsActiveChanged, and that event reloads the driver profile when the page is active.
 * LoadData expects InitializeAsync to have set UserSettings first, because for non-guests it reads
 * UserSettings.UserId.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Identity.Services.Identity;
using EnumsNET;
using Microsoft.AppCenter;
using Prism;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using static Dalberex.Resources.AppResource;

namespace Dalberex.ViewModels.DriverSideMenu
{
    /// <summary>
    /// Prism's IActiveAware contract is met through IsActive and IsActiveChanged. IIsGuestHolder is
    /// met through the derived IsGuest property.
    /// </summary>
    public sealed class DriverMorePageViewModel : ReactivePageViewModel,
        IActiveAware,
        IIsGuestHolder
    {
        #region Services

        private readonly IPageDialogService _pageDialogService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IAppCulture _appCulture;
        private readonly ISessionManager _sessionManager;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IPushNotificationManager _pushNotificationManager;
        private readonly IIntercomService _intercomService;
        private readonly IFacebookTracker _facebookTracker;
        private readonly IFirebaseTracker _firebaseTracker;
        private readonly INativeService _nativeService;
        private readonly ILookups _lookups;
        private readonly IIdentityService _identityService;

        #endregion Services

        #region Exposed Properties

        /// <summary>
        /// Source for UserRole, Username, PhoneNumber, ProfilePictureImage and IsNewOwner. It is
        /// assigned only in InitializeAsync, so it stays null until that call completes.
        /// </summary>
        private UserSettings _userSettings;
        public UserSettings UserSettings
        {
            get => _userSettings;
            set => this.RaiseAndSetIfChanged(ref _userSettings, value);
        }

        /// <summary>
        /// Assigned only by LoadData. It feeds IsDocumentExpired and nothing else here.
        /// </summary>
        private DriverProfile _driverProfile;
        public DriverProfile DriverProfile
        {
            get => _driverProfile;
            set => this.RaiseAndSetIfChanged(ref _driverProfile, value);
        }

        #endregion

        #region Reactive Properties

        private bool _isActive;
        /// <summary>
        /// Every change, including the value WhenAnyValue emits on subscribe, is forwarded to
        /// IsActiveChanged by the constructor.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => this.RaiseAndSetIfChanged(ref _isActive, value);
        }

        public event EventHandler IsActiveChanged;

        #endregion

        #region Observable properties

        /// <summary>
        /// These getters are filled by the ToPropertyEx pipelines in the constructor. They have no
        /// setters and change only when their source observables emit.
        /// </summary>
        public UserRole UserRole { [ObservableAsProperty]get; }
        public bool IsGuest { [ObservableAsProperty]get; }
        public string Username { [ObservableAsProperty]get; }
        public string PhoneNumber { [ObservableAsProperty]get; }
        public ImageSource ProfilePictureImage { [ObservableAsProperty]get; }
        public bool IsNewOwner { [ObservableAsProperty]get; }
        public bool IsDocumentExpired { [ObservableAsProperty]get; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToContactUsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToTermsAndConditionsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToHowItWorksCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToFaqCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToLegalContractsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToLandingCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToInsuranceCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToDriverViewSelfCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToProfileCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToPaymentMethodsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToPromotionsAndGiftsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToTripsHistoryCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToFavoriteVehiclesCommand { get; }
        public ReactiveCommand<Unit, Unit> ChangeLanguageCommand { get; }
        public ReactiveCommand<Unit, Unit> SwitchAccountCommand { get; }
        public ReactiveCommand<Unit, Unit> LogoutCommand { get; }
        #endregion

        #region Ctor

        public DriverMorePageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler,
            IAppCulture appCulture,
            ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager,
            IPushNotificationManager pushNotificationManager,
            IIntercomService intercomService,
            IFacebookTracker facebookTracker,
            IFirebaseTracker firebaseTracker,
            INativeService nativeService,
            ILookups lookups,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _exceptionHandler = exceptionHandler;
            _appCulture = appCulture;
            _sessionManager = sessionManager;
            _userSettingsManager = userSettingsManager;
            _pushNotificationManager = pushNotificationManager;
            _intercomService = intercomService;
            _facebookTracker = facebookTracker;
            _firebaseTracker = firebaseTracker;
            _nativeService = nativeService;
            _lookups = lookups;
            _identityService = identityService;

            // WhenAnyValue emits the current value as soon as it is subscribed. Each pipeline
            // below therefore starts from the initial null settings and profile, before
            // InitializeAsync or LoadData run.
            var userSettingsChanged = this.WhenAnyValue(vm => vm.UserSettings);
            var driverProfileChanged = this.WhenAnyValue(vm => vm.DriverProfile);
            var userRoleChanged = this.WhenAnyValue(vm => vm.UserRole);
            var isGuestChanged = this.WhenAnyValue(vm => vm.IsGuest);
            var isActiveChanged = this.WhenAnyValue(vm => vm.IsActive);

            // Turns the IsActive property into the event that IActiveAware requires. The first
            // emission happens during construction, before the handler below is attached, so
            // nothing is refreshed at that point.
            isActiveChanged
                .Subscribe(_ => IsActiveChanged?.Invoke(this, EventArgs.Empty))
                .DisposeWith(Disposal);

            // The view model listens to its own event, so each later IsActive change calls
            // RefreshIfNeeded. RefreshIfNeeded does nothing unless the page is now active.
            Observable.FromEventPattern<EventHandler, EventArgs>(
                    h => IsActiveChanged += h,
                    h => IsActiveChanged -= h)
                .Subscribe(_ => RefreshIfNeeded())
                .DisposeWith(Disposal);

            // A null UserSettings maps to Guest. Until InitializeAsync has loaded the settings,
            // the page is treated as a guest's.
            userSettingsChanged
                .Select(userSettings => userSettings?.UserRole ?? UserRole.Guest)
                .ToPropertyEx(this, vm => vm.UserRole)
                .DisposeWith(Disposal);

            // Both Guest and GuestOwner count as guests. For example, GuestOwner gives true and
            // Driver gives false.
            userRoleChanged
                .Select(userRole => userRole == UserRole.Guest || userRole == UserRole.GuestOwner)
                .ToPropertyEx(this, vm => vm.IsGuest, initialValue: false)
                .DisposeWith(Disposal);

            // CombineLatest emits only after both sources have produced a value, and both do so at
            // once through WhenAnyValue. A full name is built only for a non-guest with loaded
            // settings; otherwise the result is null.
            isGuestChanged
                .CombineLatest(userSettingsChanged)
                .Select(o => !o.Item1 && o.Item2 != null
                    ? UserHelpers.CreateFullName(o.Item2.FirstName, o.Item2.LastName)
                    : null)
                .ToPropertyEx(this, vm => vm.Username)
                .DisposeWith(Disposal);

            // Gives null for guests or missing settings; otherwise it uses the stored mobile
            // number as it is.
            isGuestChanged
                .CombineLatest(userSettingsChanged)
                .Select(o => !o.Item1 && o.Item2 != null
                    ? o.Item2?.MobilePhoneNumber
                    : null)
                .ToPropertyEx(this, vm => vm.PhoneNumber)
                .DisposeWith(Disposal);

            // The stored image URL is passed to ImageManager with "profile.png" as the fallback
            // and a large size. Guests get a null image source.
            isGuestChanged
                .CombineLatest(userSettingsChanged)
                .Select(o => !o.Item1 && o.Item2 != null
                    ? ImageManager.GetImageSource(o.Item2?.ImageUrl, "profile.png", ImageSize.Large)
                    : null)
                .ToPropertyEx(this, vm => vm.ProfilePictureImage)
                .DisposeWith(Disposal);

            // True unless a non-guest's settings list CarOwner among UserRoles. For example, a
            // driver with roles [Driver, CarOwner] gives false, while a guest or a driver with
            // only [Driver] gives true. The initial true holds until the pipeline first emits.
            isGuestChanged
                .CombineLatest(userSettingsChanged)
                .Select(o => o.Item1
                             || o.Item2 == null
                             || !o.Item2.UserRoles.Contains(UserRole.CarOwner))
                .ToPropertyEx(this, vm => vm.IsNewOwner, initialValue: true)
                .DisposeWith(Disposal);

            // True only for a non-guest whose loaded profile fails HasExpiredDocument. While the
            // profile is still null the value is false, so the initial true is replaced by the
            // first emission.
            isGuestChanged
                .CombineLatest(driverProfileChanged)
                .Select(o => !o.Item1 && o.Item2 != null && HasExpiredDocument(o.Item2))
                .ToPropertyEx(this, vm => vm.IsDocumentExpired, initialValue: true)
                .DisposeWith(Disposal);

            // Failures from every command, each created with this Exceptions stream, are passed to
            // the injected exception handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);
            GoToContactUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToContactUsCommand, NoCommandsIsExecuting, Exceptions);
            GoToTermsAndConditionsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToTermsAndConditionsCommand, NoCommandsIsExecuting, Exceptions);
            GoToHowItWorksCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToHowItWorksCommand, NoCommandsIsExecuting, Exceptions);
            GoToFaqCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToFaqCommand, NoCommandsIsExecuting, Exceptions);
            GoToLegalContractsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLegalContractsCommand, NoCommandsIsExecuting, Exceptions);
            GoToLandingCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLandingCommand, NoCommandsIsExecuting, Exceptions);
            GoToInsuranceCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToInsuranceCommand, NoCommandsIsExecuting, Exceptions);

            // Unlike the other commands, this one also needs UserRole to be Driver. The two
            // conditions are merged by ReactiveHelpers.CanExecuteCombiner.
            var canGoToDriverViewSelf = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.UserRole, userRole => userRole == UserRole.Driver))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToDriverViewSelfCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToDriverViewSelfCommand, canGoToDriverViewSelf, Exceptions);
            GoToProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToProfileCommand, NoCommandsIsExecuting, Exceptions);
            GoToPaymentMethodsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToPaymentMethodsCommand, NoCommandsIsExecuting, Exceptions);
            GoToPromotionsAndGiftsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToPromotionsAndGiftsCommand, NoCommandsIsExecuting, Exceptions);
            GoToTripsHistoryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToTripsHistoryCommand, NoCommandsIsExecuting, Exceptions);
            GoToFavoriteVehiclesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToFavoriteVehiclesCommand, NoCommandsIsExecuting, Exceptions);
            ChangeLanguageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangeLanguageCommand, NoCommandsIsExecuting, Exceptions);
            SwitchAccountCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSwitchAccountCommand, NoCommandsIsExecuting, Exceptions);
            LogoutCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteLogoutCommand, NoCommandsIsExecuting, Exceptions);

            // IsBusy is derived from the shared NoCommandsIsExecuting stream that gates all
            // commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The IsExecuting stream of each of the eighteen commands is registered here. Adding a
            // command without listing it would leave it out of this registration.
            RegisterNonParallelCommands(
                GoToRegistrationCommand.IsExecuting,
                GoToLoginCommand.IsExecuting,
                GoToContactUsCommand.IsExecuting,
                GoToTermsAndConditionsCommand.IsExecuting,
                GoToHowItWorksCommand.IsExecuting,
                GoToFaqCommand.IsExecuting,
                GoToLegalContractsCommand.IsExecuting,
                GoToLandingCommand.IsExecuting,
                GoToInsuranceCommand.IsExecuting,
                GoToDriverViewSelfCommand.IsExecuting,
                GoToProfileCommand.IsExecuting,
                GoToPaymentMethodsCommand.IsExecuting,
                GoToPromotionsAndGiftsCommand.IsExecuting,
                GoToTripsHistoryCommand.IsExecuting,
                GoToFavoriteVehiclesCommand.IsExecuting,
                ChangeLanguageCommand.IsExecuting,
                SwitchAccountCommand.IsExecuting,
                LogoutCommand.IsExecuting);
        }

        #endregion

        #region Command functions

        private async Task ExecuteGoToRegistrationCommand()
        {
            await NavigationService.NavigateAsync("Identity_ContinueSignUpPage");
        }

        private async Task ExecuteGoToLoginCommand()
        {
            await NavigationService.NavigateAsync("Identity_Login");
        }

        private async Task ExecuteGoToContactUsCommand()
        {
            await NavigationService.NavigateAsync("Identity_ContactLinks");
        }

        private async Task ExecuteGoToTermsAndConditionsCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_TermsAndConditionsAggregate");
        }

        private async Task ExecuteGoToHowItWorksCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_HowDalberexWorks");
        }

        private async Task ExecuteGoToFaqCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_Faq");
        }

        private async Task ExecuteGoToLegalContractsCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_LegalContracts");
        }

        private async Task ExecuteGoToLandingCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_LandingPage");
        }

        private async Task ExecuteGoToInsuranceCommand()
        {
            await NavigationService.NavigateAsync("Dalberex_Insurance");
        }

        private async Task ExecuteGoToDriverViewSelfCommand()
        {
            await NavigationService.NavigateAsync("Identity_DriverViewSelf");
        }

        /// <summary>
        /// Drivers open their profile page. Any other role gets an absolute URI that starts a new
        /// NavigationPage stack at the landing page instead of pushing onto the current stack.
        /// </summary>
        private async Task ExecuteGoToProfileCommand()
        {
            if (UserRole == UserRole.Driver)
            {
                await NavigationService.NavigateAsync("Identity_DriverProfile");
            }
            else
            {
                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_LandingPage");
            }
        }

        private async Task ExecuteGoToPaymentMethodsCommand()
        {
            await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod");
        }

        private async Task ExecuteGoToPromotionsAndGiftsCommand()
        {
            await NavigationService.NavigateAsync("Payment_DriverPromotionsAndGifts");
        }

        private async Task ExecuteGoToTripsHistoryCommand()
        {
            // The route string is passed exactly as written; it must match a registered page name
            // for navigation to succeed.
            await NavigationService.NavigateAsync("TripHistoryScreenString");
        }

        private async Task ExecuteGoToFavoriteVehiclesCommand()
        {
            await NavigationService.NavigateAsync("Vehicle_FavoriteVehicles");
        }

        /// <summary>
        /// Offers every supported culture except the current one, labelled by its native name, with
        /// a cancel button last. With three supported cultures and one active, the sheet shows two
        /// language buttons plus cancel.
        /// </summary>
        private async Task ExecuteChangeLanguageCommand()
        {
            var otherCultures = CultureManager.SupportedCultures
                .Where(culture => !culture.Equals(CultureManager.CurrentCulture));

            var buttons = otherCultures
                .Select(culture => ActionSheetButton.CreateButton<System.Globalization.CultureInfo>(culture.NativeName, async newCulture =>
                {
                    CultureManager.CurrentCulture = newCulture;
                    _appCulture.SetAppCulture(newCulture, true);
                    _lookups.ClearLookups();

                    if (IsGuest)
                    {
                        await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
                    }
                }, culture))
                .Concat(new[] { ActionSheetButton.CreateCancelButton(cancel) })
                .ToArray();

            await _pageDialogService.DisplayActionSheetAsync(changeLanguage, buttons);
        }

        /// <summary>
        /// Does nothing unless the user confirms. The settings are re-read from the manager rather
        /// than taken from UserSettings, and the branch depends on whether their UserRoles already
        /// include CarOwner.
        /// </summary>
        private async Task ExecuteSwitchAccountCommand()
        {
            var confirmed = await _pageDialogService.DisplayAlertAsync(null, wantoToSwitchAccount, ok, cancel);
            if (!confirmed)
                return;

            var userSettings = await _userSettingsManager.GetSettings();
            if (!userSettings.UserRoles.Contains(UserRole.CarOwner))
            {
                // The user has no CarOwner role yet, so the role is switched server-side and the
                // app returns to login. The Uber id is taken from the driver profile and is null
                // when the profile has no Uber profile.
                var driverProfileResponse = await _identityService.GetDriverProfile(userSettings.UserId);
                var uberId = driverProfileResponse.Data.UberProfile?.UberId;
                // The role is sent as the Description-format text of CarOwner, obtained through
                // EnumsNET.
                await _identityService.SwitchRole(UserRole.CarOwner.AsString(EnumFormat.Description), uberId);
                await NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
            }
            else
            {
                // The user already holds CarOwner, so only the active role in the settings
                // changes. It is saved through UpdateProfile before the stack is reset to the
                // car-owner home.
                userSettings.UserRole = UserRole.CarOwner;
                await _userSettingsManager.UpdateProfile(userSettings);
                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
            }
        }

        private async Task ExecuteLogoutCommand()
        {
            // The role is read once so both branches and their prompts depend on the value at the
            // moment of the tap.
            var userRole = UserRole;
            if (userRole == UserRole.Guest || userRole == UserRole.GuestOwner)
            {
                // Guests get a quit prompt. Confirming clears settings, session, telemetry
                // identity, trackers and stored state, then closes the app instead of navigating.
                var confirmed = await _pageDialogService.DisplayAlertAsync(null, quitApp, quit, cancel);
                if (confirmed)
                {
                    await _userSettingsManager.Logout();
                    _sessionManager.EndSession();
                    AppCenter.SetUserId(null);
                    _intercomService.Logout();
                    _facebookTracker.Logout();
                    _firebaseTracker.Logout();
                    Singleton<StateManager>.Instance.DeleteAll();
                    _nativeService.CloseApp();
                }
            }
            else
            {
                // Signed-in users get a logout prompt. Push registration is removed first, before
                // the settings logout, and the same cleanup as the guest branch follows. The stack
                // is then reset to the landing page.
                var confirmed = await _pageDialogService.DisplayAlertAsync(null, logoutApp, logout, cancel);
                if (confirmed)
                {
                    await _pushNotificationManager.UnregisterForPush();
                    await _userSettingsManager.Logout();
                    _sessionManager.EndSession();
                    AppCenter.SetUserId(null);
                    _intercomService.Logout();
                    _facebookTracker.Logout();
                    _firebaseTracker.Logout();
                    Singleton<StateManager>.Instance.DeleteAll();
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_LandingPage");
                }
            }
        }

        #endregion Command functions

        #region Logic

        /// <summary>
        /// async void because it is called from an event subscription that cannot await. It returns
        /// early when the page is not active, so inactive pages do not reload.
        /// </summary>
        private async void RefreshIfNeeded()
        {
            if (!IsActive)
                return;

            await LoadData();
        }

        /// <summary>
        /// True when either the national ID or the driving licence is missing, or when either one's
        /// status is NotSubmitted, Rejected or Expired. For example, a verified national ID with a
        /// null driving licence gives true.
        /// </summary>
        private static bool HasExpiredDocument(DriverProfile driverProfile)
        {
            return driverProfile.NationalId == null
                   || IsExpiredStatus(driverProfile.NationalId.VerificationStatus)
                   || driverProfile.DrivingLicense == null
                   || IsExpiredStatus(driverProfile.DrivingLicense.VerificationStatus);
        }

        /// <summary>
        /// Only NotSubmitted, Rejected and Expired count as expired here; null or any other value does not.
        /// </summary>
        private static bool IsExpiredStatus(int? verificationStatus)
        {
            return verificationStatus == (int) VerificationStatus.NotSubmitted
                   || verificationStatus == (int) VerificationStatus.Rejected
                   || verificationStatus == (int) VerificationStatus.Expired;
        }

        #endregion Logic

        #region Page LifeCycle

        /// <summary>
        /// Guests skip the call, so DriverProfile keeps its previous value. Otherwise the profile's
        /// Data replaces DriverProfile, which re-evaluates IsDocumentExpired.
        /// </summary>
        public async Task LoadData()
        {
            if (!IsGuest)
            {
                DriverProfile = (await _identityService.GetDriverProfile(UserSettings.UserId)).Data;
            }
        }

        /// <summary>
        /// The base initialization runs first. Assigning UserSettings then drives every
        /// settings-based pipeline, and this is the point from which LoadData can use
        /// UserSettings.UserId.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            UserSettings = await _userSettingsManager.GetSettings();
        }

        #endregion
    }
}
