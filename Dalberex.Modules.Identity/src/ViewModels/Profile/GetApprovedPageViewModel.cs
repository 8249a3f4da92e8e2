/*
 * Runs a page that shows which verification steps a user still has to complete and sends the user
 * to the matching page. A status command loads the user settings and asks
 * UserDocumentStatusCalculator whether the profile image, identification, driving licence and
 * payment are still required. It publishes the result as UserVerificationStatus, from which the
 * icon names, the buttons' availability and the Get Approved routing are all derived. The status
 * is loaded in InitializeAsync, and reloaded when the page is shown again and whenever one of nine
 * document events arrives. Destroy releases those event subscriptions. All seven commands are
 * gated on NoCommandsIsExecuting and registered as non-parallel.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Events;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Utilities;
using Dalberex.Modules.Identity.Views.Profile;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using CoreResource = Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class GetApprovedPageViewModel : Core.FE.XAM.ViewModels.Reactive.ReactivePageViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _pageDialogService;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICreditCardService _creditCardService;
        /// <summary>
        /// Tokens for the nine document-event subscriptions made in InitializeAsync, kept so that
        /// Destroy can hand each one back to the event aggregator.
        /// </summary>
        private SubscriptionToken _identificationDocumentRejectedSubscription;
        private SubscriptionToken _identificationDocumentExpiredSubscription;
        private SubscriptionToken _identificationDocumentVerifiedSubscription;
        private SubscriptionToken _drivingLicenseDocumentRejectedSubscription;
        private SubscriptionToken _drivingLicenseDocumentExpiredSubscription;
        private SubscriptionToken _drivingLicenseDocumentVerifiedSubscription;
        private SubscriptionToken _supportingDocumentRejectedSubscription;
        private SubscriptionToken _supportingDocumentExpiredSubscription;
        private SubscriptionToken _supportingDocumentVerifiedSubscription;

        /// <summary>
        /// Stays null until the status command first runs and copies the role from user settings.
        /// </summary>
        [Reactive] public UserRole? UserRole { get; set; }

        [ObservableAsProperty] public bool IsDrarino { get; }
        [ObservableAsProperty] public UserVerificationStatus UserVerificationStatus { get; }
        [ObservableAsProperty] public string ProfileImageState { get; }
        [ObservableAsProperty] public string IdentificationImageState { get; }
        [ObservableAsProperty] public string DrivingLicenseImageState { get; }
        [ObservableAsProperty] public string PaymentImageState { get; }
        [ObservableAsProperty] public string ExtraImageState { get; }
        [ObservableAsProperty] public string GetApprovedToText { get; }
        [ObservableAsProperty] public string ProfilePictureDescription { get; }

        public ReactiveCommand<Unit, UserVerificationStatus> GetUserDocumentsStatusCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToProfileEditPageCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GoToVerifyAccountPageCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GoToDrivingLicensePageCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GoToPreferredPaymentMethodPageCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GoToExtraInfoPageCommand { get; set; }
        public ReactiveCommand<Unit, Unit> GetApprovedCommand { get; set; }

        /// <summary>
        /// Wires every derived property and command in dependency order: role texts, then the
        /// status command and the icons built on its result, then the navigation commands whose
        /// can-execute reads that result, and last the non-parallel registration that needs every
        /// command to exist.
        /// </summary>
        public GetApprovedPageViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IEventAggregator eventAggregator, IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler, IUserSettingsManager userSettingsManager,
            ICreditCardService creditCardService)
            : base(navigationService, cultureManager)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _userSettingsManager = userSettingsManager;
            _creditCardService = creditCardService;

            var userRoleObservable = this.WhenAnyValue(vm => vm.UserRole);
            var isDrarinoObservable = this.WhenAnyValue(vm => vm.IsDrarino);

            // Any role other than Drarino, including null before settings load, counts as not
            // Drarino and shows the listing texts.
            userRoleObservable
                .Select(userRole => userRole == Dalberex.Common.Enums.UserRole.Driver)
                .ToPropertyEx(this, vm => vm.IsDrarino)
                .DisposeWith(Disposal);

            // For example, when the role is Driver, IsDrarino is true and the header reads
            // getApprovedToRent; any other role, or null, gives GetApprovedToList.
            isDrarinoObservable
                .Select(isDrarino =>
                    isDrarino ? AppResource.getApprovedToRent : AppResource.GetApprovedToList)
                .ToPropertyEx(this, vm => vm.GetApprovedToText)
                .DisposeWith(Disposal);

            isDrarinoObservable
                .Select(isDrarino =>
                    isDrarino
                        ? AppResource.yourCarOwnerWillUsethisTo
                        : AppResource.yourDrarinoWillUsethisTo)
                .ToPropertyEx(this, vm => vm.ProfilePictureDescription)
                .DisposeWith(Disposal);

            // Each command below is created with this same Exceptions stream, so this one
            // subscription is where their failures meet the injected handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            #region Get user documents status

            // The only command that returns a value; its result is what every icon and button on
            // the page is computed from.
            GetUserDocumentsStatusCommand =
                ReactiveHelpers.CreateResultCommandFromTask(
                    ExecuteGetUserDocumentsStatusCommand,
                    NoCommandsIsExecuting,
                    Exceptions);
            
            // Until the command first completes, UserVerificationStatus is null, and each selector
            // below treats null as "nothing required".
            GetUserDocumentsStatusCommand
                .ToPropertyEx(this, vm => vm.UserVerificationStatus)
                .DisposeWith(Disposal);
            
            var userVerificationStatusObservable = this.WhenAnyValue(vm => vm.UserVerificationStatus);
            
            // The `== true` test turns a null status into false, so before loading the profile
            // icon is gray; it switches to profile_bigIcon only while the profile image is still
            // required.
            userVerificationStatusObservable
                .Select(userVerificationStatus => userVerificationStatus?.IsProfileImageRequired == true ? "profile_bigIcon" : "gray_profile_picture_icon")
                .ToPropertyEx(this, vm => vm.ProfileImageState)
                .DisposeWith(Disposal);
            
            userVerificationStatusObservable
                .Select(userVerificationStatus => userVerificationStatus?.IsIdentificationDocumentRequired == true ? "identification_big_icon" : "gray_identification_icon")
                .ToPropertyEx(this, vm => vm.IdentificationImageState)
                .DisposeWith(Disposal);
            
            userVerificationStatusObservable
                .Select(userVerificationStatus => userVerificationStatus?.IsDriversLicenseRequired == true ? "drarino_license_big_icon" : "gray_driving_license_icon")
                .ToPropertyEx(this, vm => vm.DrivingLicenseImageState)
                .DisposeWith(Disposal);
            
            // Unlike the other steps, the payment icon goes red when payment is required and uses
            // the normal icon otherwise, including while the status is null.
            userVerificationStatusObservable
                .Select(userVerificationStatus => userVerificationStatus?.IsPaymentRequired == true ? "red_payment_icon" : "payment_method_big_icon")
                .ToPropertyEx(this, vm => vm.PaymentImageState)
                .DisposeWith(Disposal);
            
            // Shows the tick icon when settings report extra info as available; this reads
            // IsExtraAvailable, not a required flag.
            userVerificationStatusObservable
                .Select(userVerificationStatus => userVerificationStatus?.IsExtraAvailable == true ? "info_extra_tick" : "info_extra")
                .ToPropertyEx(this, vm => vm.ExtraImageState)
                .DisposeWith(Disposal);
            
            #endregion

            // The edit-profile button needs both the shared idle signal and a loaded status that
            // still requires a profile image; with a null status it stays disabled.
            var canNavigateToProfileEditPageObservable = ObservableEx
                .CombineLatest(
                    NoCommandsIsExecuting,
                    userVerificationStatusObservable.Select(userVerificationStatus =>
                        userVerificationStatus != null && userVerificationStatus.IsProfileImageRequired))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToProfileEditPageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteOpenEditProfileScreenCommand,
                    canNavigateToProfileEditPageObservable,
                    Exceptions);

            var canNavigateToVerifyAccountPageObservable = ObservableEx
                .CombineLatest(
                    NoCommandsIsExecuting,
                    userVerificationStatusObservable.Select(userVerificationStatus =>
                        userVerificationStatus != null && userVerificationStatus.IsIdentificationDocumentRequired))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToVerifyAccountPageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteOpenVerifyAccountScreenCommand,
                    canNavigateToVerifyAccountPageObservable,
                    Exceptions);

            var canNavigateToDrivingLicensePageObservable = ObservableEx
                .CombineLatest(
                    NoCommandsIsExecuting,
                    userVerificationStatusObservable.Select(userVerificationStatus =>
                        userVerificationStatus != null && userVerificationStatus.IsDriversLicenseRequired))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToDrivingLicensePageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteOpenDrivingLicenseScreenCommand,
                    canNavigateToDrivingLicensePageObservable,
                    Exceptions);

            var canNavigateToPreferredPaymentMethodPageObservable = ObservableEx
                .CombineLatest(
                    NoCommandsIsExecuting,
                    userVerificationStatusObservable.Select(userVerificationStatus =>
                        userVerificationStatus != null && userVerificationStatus.IsPaymentRequired))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToPreferredPaymentMethodPageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteOpenPreferredPaymentMethodCommand,
                    canNavigateToPreferredPaymentMethodPageObservable,
                    Exceptions);

            // Gated only on the idle signal, so this button is usable even before the status has
            // loaded or when no step is required.
            GoToExtraInfoPageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteOpenExtraInfoScreenCommand,
                    NoCommandsIsExecuting,
                    Exceptions);

            // Enabled once any status has loaded, even when nothing is required;
            // ExecuteGetApprovedCommand then navigates nowhere.
            var canGetApprovedObservable = ObservableEx
                .CombineLatest(
                    NoCommandsIsExecuting,
                    userVerificationStatusObservable.Select(userVerificationStatus =>
                        userVerificationStatus != null))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GetApprovedCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteGetApprovedCommand,
                    canGetApprovedObservable,
                    Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            // Must come after all seven assignments above, because reading IsExecuting on a
            // command that has not yet been created would throw.
            RegisterNonParallelCommands(
                GetUserDocumentsStatusCommand.IsExecuting,
                GoToProfileEditPageCommand.IsExecuting,
                GoToVerifyAccountPageCommand.IsExecuting,
                GoToDrivingLicensePageCommand.IsExecuting,
                GoToPreferredPaymentMethodPageCommand.IsExecuting,
                GoToExtraInfoPageCommand.IsExecuting,
                GetApprovedCommand.IsExecuting);
        }

        private async Task ExecuteOpenEditProfileScreenCommand()
        {
            await NavigationService.NavigateAsync("Identity_ImageAndEmail");
        }

        private async Task ExecuteOpenVerifyAccountScreenCommand()
        {
            await NavigationService.NavigateAsync("Identity_VerifyAccount");
        }

        private async Task ExecuteOpenDrivingLicenseScreenCommand()
        {
            await NavigationService.NavigateAsync("Identity_DrivingLicense");
        }

        private async Task ExecuteOpenPreferredPaymentMethodCommand()
        {
            await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod");
        }

        private async Task ExecuteOpenExtraInfoScreenCommand()
        {
            await NavigationService.NavigateAsync("Identity_ExtraInfo");
        }

        /// <summary>
        /// Sends the user to the first step still required, checked in the fixed order profile
        /// image, identification, driving licence, payment. The current status travels along in a
        /// tracker so the target page can see the rest. For example, with only identification and
        /// payment required it opens Identity_VerifyAccount. The extra-info flag is not consulted,
        /// and when no step is required the method returns without navigating.
        /// </summary>
        private async Task ExecuteGetApprovedCommand()
        {
            var navigationParameters = new NavigationParameters
            {
                { "UserDocumentStatusTracker", new UserDocumentStatusTracker{ UserVerificationStatus = UserVerificationStatus}}
            };
            
            // UserVerificationStatus cannot be null here, because canGetApprovedObservable keeps
            // this command disabled until a status exists.
            if (UserVerificationStatus.IsProfileImageRequired)
            {
                await NavigationService.NavigateAsync("Identity_ImageAndEmail", navigationParameters);
            }
            else if (UserVerificationStatus.IsIdentificationDocumentRequired)
            {
                await NavigationService.NavigateAsync("Identity_VerifyAccount", navigationParameters);
            }
            else if (UserVerificationStatus.IsDriversLicenseRequired)
            {
                await NavigationService.NavigateAsync("Identity_DrivingLicense", navigationParameters);
            }
            else if (UserVerificationStatus.IsPaymentRequired)
            {
                await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod", navigationParameters);
            }
        }

        /// <summary>
        /// Builds a fresh status object on every run from user settings and the calculator's four
        /// flags. As a side effect it sets UserRole, which drives the role-dependent texts.
        /// </summary>
        private async Task<UserVerificationStatus> ExecuteGetUserDocumentsStatusCommand()
        {
            var userVerificationStatus = new UserVerificationStatus();
            var userSettings = await _userSettingsManager.GetSettings();

            // UserRole is set here rather than in the constructor, so IsDrarino, GetApprovedToText
            // and ProfilePictureDescription change only after settings have loaded.
            UserRole = userSettings.UserRole;

            // The calculator returns its flags in the order profile, identification, licence,
            // payment; the assignments below map them by name, so their own order does not matter.
            var (profileImageRequired,
                identificationDocumentRequired,
                drivingLicenseDocumentRequired,
                paymentRequired) = 
                await UserDocumentStatusCalculator.GetRequiredActionsStatusesAsync(userSettings, _creditCardService);
            
            userVerificationStatus.IsIdentificationDocumentRequired = identificationDocumentRequired;
            userVerificationStatus.IsProfileImageRequired = profileImageRequired;
            userVerificationStatus.IsDriversLicenseRequired = drivingLicenseDocumentRequired;
            userVerificationStatus.IsPaymentRequired = paymentRequired;
            // This flag comes straight from user settings rather than from the calculator.
            userVerificationStatus.IsExtraAvailable = userSettings.IsExtraAvailable;

            return userVerificationStatus;
        }

        /// <summary>
        /// Loads the status once before subscribing to document events, so the page has a status
        /// before any event can trigger a reload.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            await GetUserDocumentsStatusCommand.Execute();

            #region SubscribeToDocumentStatusUpdatedEvents

            // Each of the nine Rejected, Expired and Verified events for identification,
            // driving-licence and supporting documents simply reruns the status command, so the
            // icons and buttons follow the server-side change.
            _identificationDocumentRejectedSubscription = _eventAggregator.GetEvent<IdentificationDocumentRejected>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _identificationDocumentExpiredSubscription = _eventAggregator.GetEvent<IdentificationDocumentExpired>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _identificationDocumentVerifiedSubscription = _eventAggregator.GetEvent<IdentificationDocumentVerified>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _drivingLicenseDocumentRejectedSubscription = _eventAggregator.GetEvent<DrivingLicenseDocumentRejected>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _drivingLicenseDocumentExpiredSubscription = _eventAggregator.GetEvent<DrivingLicenseDocumentExpired>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _drivingLicenseDocumentVerifiedSubscription = _eventAggregator.GetEvent<DrivingLicenseDocumentVerified>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _supportingDocumentRejectedSubscription = _eventAggregator.GetEvent<SupportingDocumentRejected>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _supportingDocumentExpiredSubscription = _eventAggregator.GetEvent<SupportingDocumentExpired>().Subscribe(async () =>
            {
                await GetUserDocumentsStatusCommand.Execute();
            });
            _supportingDocumentVerifiedSubscription = _eventAggregator.GetEvent<SupportingDocumentVerified>().Subscribe(async () =>
            { 
                await GetUserDocumentsStatusCommand.Execute();
            });
            
            #endregion
        }
        

        /// <summary>
        /// On a fresh navigation it relies on the status already loaded. When that status still
        /// calls for documents or extra documents it stays on the page; otherwise, including when
        /// the status is still null, it shows the already-approved alert and goes back. On any
        /// other navigation mode, such as returning from one of the step pages, it reloads the
        /// status so that finished steps drop out.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Check if page was opened as a new page
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (UserVerificationStatus != null
                    && (UserVerificationStatus.IsDocumentsActionRequired
                    || UserVerificationStatus.IsExtraDocumentsActionRequired)) return;

                // If verification was complete return to the page that originated this flow
                await _pageDialogService.DisplayAlertAsync(AppResource.alreadyApproved,
                    AppResource.noMoreDocuments, CoreResource.ok);
                await NavigationService.GoBackAsync();
            }
            else
            {
                // Otherwise refresh remaining uploads.
                await GetUserDocumentsStatusCommand.Execute();
            }
        }

        /// <summary>
        /// Unsubscribes each of the nine tokens taken in InitializeAsync, so no document event
        /// reruns the status command after the page is torn down.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            
            #region Unsubscribe
            
            _eventAggregator.Unsubscribe<IdentificationDocumentRejected>(ref _identificationDocumentRejectedSubscription);
            _eventAggregator.Unsubscribe<IdentificationDocumentExpired>(ref _identificationDocumentExpiredSubscription);
            _eventAggregator.Unsubscribe<IdentificationDocumentVerified>(ref _identificationDocumentVerifiedSubscription);
            _eventAggregator.Unsubscribe<DrivingLicenseDocumentRejected>(ref _drivingLicenseDocumentRejectedSubscription);
            _eventAggregator.Unsubscribe<DrivingLicenseDocumentExpired>(ref _drivingLicenseDocumentExpiredSubscription);
            _eventAggregator.Unsubscribe<DrivingLicenseDocumentVerified>(ref _drivingLicenseDocumentVerifiedSubscription);
            _eventAggregator.Unsubscribe<SupportingDocumentRejected>(ref _supportingDocumentRejectedSubscription);
            _eventAggregator.Unsubscribe<SupportingDocumentExpired>(ref _supportingDocumentExpiredSubscription);
            _eventAggregator.Unsubscribe<SupportingDocumentVerified>(ref _supportingDocumentVerifiedSubscription);

            #endregion
        }
    }
}
