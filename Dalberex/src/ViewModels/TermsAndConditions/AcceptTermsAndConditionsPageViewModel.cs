/*
 * Drives the page where a user reads and accepts the legal documents. Each document command opens
 * the shared static HTML viewer page with a localized title and a page address, chosen by whether
 * the current culture reads right to left. The supplemental-terms command forwards to the owners'
 * or the drivers' command according to UserRole. InitializeAsync fills ViewMode, UserRole and the
 * single check-box entry from navigation parameters, and falls back to stored settings for the
 * role. The accept command's availability is computed from IsAccepted and the idle state; when
 * run, it calls the identity service, flags the settings and navigates back, while errors from the
 * commands flow into the shared Exceptions stream that the injected handler consumes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Resources;
using Prism.Navigation;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.ViewModels.TermsAndConditions
{
    public sealed class AcceptTermsAndConditionsPageViewModel : ReactivePageViewModel
    {
        #region Fields

        /// <summary>
        /// Used by ExecuteAcceptTermsCommand to flag acceptance, and by InitializeAsync as the
        /// fallback source of the user's role.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// Performs the server-side acceptance call in ExecuteAcceptTermsCommand.
        /// </summary>
        private readonly IIdentityService _identityService;

        #endregion

        #region Backing Fields

        /// <summary>
        /// Set from the "TermsAndConditionMode" navigation parameter; the FromLanding and FromLogin
        /// values also clear IsAccepted when they arrive.
        /// </summary>
        [Reactive]
        public TermsAndConditionMode ViewMode { get; set; }

        /// <summary>
        /// Decides which supplemental terms page opens; read from the "UserRole" parameter or, when
        /// there is none, from saved settings.
        /// </summary>
        [Reactive]
        public UserRole UserRole { get; set; }

        /// <summary>
        /// Replaced in InitializeAsync by a one-item list holding the check-box text with id "0".
        /// </summary>
        [Reactive]
        public ObservableCollection<BaseLookup> SelectedTerms { get; set; }

        [Reactive]
        public ObservableCollection<bool> IsSelected { get; set; }

        /// <summary>
        /// Feeds AcceptTermsCommand's can-execute and is toggled by FlipTermsAcceptanceCommand. It
        /// starts true, so modes other than FromLanding and FromLogin can accept at once; those two
        /// set it to false, so the user must flip it once, from false to true, before accepting.
        /// </summary>
        [Reactive]
        public bool IsAccepted { get; set; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> NavigateToTermsAndConditionsCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToDriversSupplementalTermsCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToOwnersSupplementalTermsCommand { get; }

        /// <summary>
        /// Dispatches by UserRole to the owners' or drivers' command instead of navigating itself.
        /// </summary>
        public ReactiveCommand<Unit, Unit> NavigateToSupplementalTermsCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToPrivacyPolicyCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToInsurancePolicyCommand { get; }

        public ReactiveCommand<Unit, Unit> AcceptTermsCommand { get; }

        public ReactiveCommand<Unit, Unit> FlipTermsAcceptanceCommand { get; }

        #endregion

        public AcceptTermsAndConditionsPageViewModel(
            INavigationService navigationService,
            IIdentityService identityService,
            IUserSettingsManager userSettingsManager,
            IExceptionHandler exceptionHandler,
            ICultureManager cultureManager) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _identityService = identityService;

            SelectedTerms = new ObservableCollection<BaseLookup>();
            IsSelected = new ObservableCollection<bool>();
            IsAccepted = true;

            // Sends every error pushed into Exceptions to the injected handler; the subscription
            // is tied to Disposal, so it ends when the view model is disposed.
            Exceptions
               .Subscribe(exceptionHandler.Handle)
               .DisposeWith(Disposal);

            // Task-based commands receive the shared NoCommandsIsExecuting gate and report
            // failures into Exceptions through ReactiveHelpers.
            NavigateToTermsAndConditionsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteNavigateToTermsAndConditionsCommand,
                NoCommandsIsExecuting, Exceptions);

            // Built from an observable because the work is another command's Execute(). Results
            // are observed on the main thread, and errors in that observable are passed to
            // ReactiveHelpers.ExceptionHandler together with Exceptions.
            NavigateToSupplementalTermsCommand = ReactiveCommand.CreateFromObservable(
                () =>
                    ExecuteNavigateToSupplementalTermsCommand()
                       .ObserveOn(RxApp.MainThreadScheduler)
                       .Catch<Unit, Exception>(
                            ex => ReactiveHelpers.ExceptionHandler(ex, Exceptions)),
                NoCommandsIsExecuting);

            NavigateToDriversSupplementalTermsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteNavigateToDriversSupplementalTermsCommand,
                NoCommandsIsExecuting, Exceptions);

            NavigateToOwnersSupplementalTermsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteNavigateToOwnersSupplementalTermsCommand,
                NoCommandsIsExecuting, Exceptions);

            NavigateToPrivacyPolicyCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteNavigateToPrivacyPolicyCommand,
                NoCommandsIsExecuting, Exceptions);

            NavigateToInsurancePolicyCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteNavigateToInsurancePolicyCommand,
                NoCommandsIsExecuting, Exceptions);

            // Pairs the latest idle state with the latest IsAccepted value and reduces each pair
            // with ReactiveHelpers.CanExecuteCombiner, so AcceptTermsCommand is re-evaluated
            // whenever either one changes.
            var acceptTermsCanExecute = NoCommandsIsExecuting
               .CombineLatest(
                    this.WhenAnyValue(vm => vm.IsAccepted))
               .Select(ReactiveHelpers.CanExecuteCombiner);

            AcceptTermsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteAcceptTermsCommand,
                acceptTermsCanExecute, Exceptions);

            // Created directly with ReactiveCommand.Create rather than through the helper, so its
            // ThrownExceptions has to be forwarded into Exceptions by hand on the next line.
            FlipTermsAcceptanceCommand = ReactiveCommand
               .Create(ExecuteFlipTermsAcceptanceCommand, NoCommandsIsExecuting);

            FlipTermsAcceptanceCommand.ThrownExceptions.Subscribe(Exceptions);

            // Ties the page's busy state to the same idle observable that the commands use as
            // their gate.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(
                NavigateToTermsAndConditionsCommand.IsExecuting,
                NavigateToSupplementalTermsCommand.IsExecuting,
                NavigateToPrivacyPolicyCommand.IsExecuting,
                NavigateToInsurancePolicyCommand.IsExecuting,
                AcceptTermsCommand.IsExecuting,
                FlipTermsAcceptanceCommand.IsExecuting);
        }

        /// <summary>
        /// Opens the shared static HTML viewer with a localized title and a "Url". When the current
        /// culture reads right to left the page ending in _Ar is chosen, otherwise the one ending
        /// in _En; the document methods below follow the same pattern.
        /// </summary>
        private async Task ExecuteNavigateToTermsAndConditionsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.termsAndConditions},
                        {"Url", "http://mobileapp.example:60/Terms_Conditions_Ar.htm"}
                    });
            else
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.termsAndConditions},
                        {"Url", "http://mobileapp.example:60/Terms_Conditons_En.htm"}
                    });
        }

        /// <summary>
        /// Same viewer and culture rule as the terms page, using the drivers' supplemental title
        /// and the Renter_ pages.
        /// </summary>
        private async Task ExecuteNavigateToDriversSupplementalTermsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.supplementalTermsDryvers},
                        {"Url", "http://mobileapp.example:60/Renter_Suplementary_Ar.htm"}
                    });
            else
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.supplementalTermsDryvers},
                        {"Url", "http://mobileapp.example:60/Renter_Suplementary_En.htm"}
                    });
        }

        /// <summary>
        /// Same pattern, using the owners' supplemental title and the Owner_ pages.
        /// </summary>
        private async Task ExecuteNavigateToOwnersSupplementalTermsCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.supplementalTermsOwners},
                        {"Url", "http://mobileapp.example:60/Owner_Suplementary_Ar.htm"}
                    });
            else
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.supplementalTermsOwners},
                        {"Url", "http://mobileapp.example:60/Owner_Suplementary_En.htm"}
                    });
        }

        /// <summary>
        /// Returns the chosen command's Execute() observable, so the outer command completes when
        /// the inner navigation does. Receptionist and Accountant get a single Unit and no
        /// navigation, and any other role value throws InvalidEnumArgumentException carrying the
        /// role's integer value.
        /// </summary>
        private IObservable<Unit> ExecuteNavigateToSupplementalTermsCommand() =>
            UserRole switch
            {
                UserRole.CarOwner => NavigateToOwnersSupplementalTermsCommand.Execute(),
                UserRole.Driver => NavigateToDriversSupplementalTermsCommand.Execute(),
                UserRole.Receptionist => Observable.Return(Unit.Default),
                UserRole.Accountant => Observable.Return(Unit.Default),
                _ => throw new InvalidEnumArgumentException(nameof(UserRole), (int) UserRole, typeof(UserRole))
            };

        /// <summary>
        /// Same pattern for the privacy policy pages.
        /// </summary>
        private async Task ExecuteNavigateToPrivacyPolicyCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.privacyPolicy},
                        {"Url", "http://mobileapp.example:60/Privacy_Policy_Ar.htm"}
                    });
            else
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.privacyPolicy},
                        {"Url", "http://mobileapp.example:60/Privacy_Policy_En.htm"}
                    });
        }

        /// <summary>
        /// Same pattern for the insurance policy pages, titled with AppResource.privacyPolicy.
        /// </summary>
        private async Task ExecuteNavigateToInsurancePolicyCommand()
        {
            if (CultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.privacyPolicy},
                        {"Url", "http://mobileapp.example:60/Insurance_Policy_Ar.htm"}
                    });
            else
                await NavigationService.NavigateAsync("Dalberex_StaticHtmlViewer",
                    new NavigationParameters
                    {
                        {"Title", AppResource.privacyPolicy},
                        {"Url", "http://mobileapp.example:60/Insurance_Policy_En.htm"}
                    });
        }

        /// <summary>
        /// The server call comes first, so if it throws, the settings are not flagged and the page
        /// stays open. On success it sets IsTermsAccepted on the settings object it fetched and
        /// goes back with an "IsTermsAccepted" true parameter that the previous page can read.
        /// </summary>
        private async Task ExecuteAcceptTermsCommand()
        {
            await _identityService.AcceptTermsAndConditions();
            var settings = await _userSettingsManager.GetSettings();
            settings.IsTermsAccepted = true;

            await NavigationService.GoBackAsync(new NavigationParameters {{"IsTermsAccepted", true}});
        }

        /// <summary>
        /// Only writes the property; AcceptTermsCommand's can-execute picks up the change through
        /// WhenAnyValue.
        /// </summary>
        private void ExecuteFlipTermsAcceptanceCommand()
        {
            IsAccepted = !IsAccepted;
        }

        /// <summary>
        /// Base initialization runs first. The mode switch below can only clear IsAccepted, never
        /// set it.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            SelectedTerms = new ObservableCollection<BaseLookup>
                {new BaseLookup(AppResource.byCheckingTerms, "0")};

            // Without this parameter, ViewMode keeps its default and IsAccepted stays true.
            if (parameters.TryGetValue<TermsAndConditionMode>("TermsAndConditionMode", out var viewMode))
            {
                ViewMode = viewMode;

                switch (ViewMode)
                {
                    case TermsAndConditionMode.FromLanding:
                    case TermsAndConditionMode.FromLogin:
                        IsAccepted = false;
                        break;
                }
            }

            // Prefers the role passed by the caller; only when it is absent are the settings read,
            // which adds an awaited call.
            if (parameters.TryGetValue<UserRole>("UserRole", out var userRole))
            {
                UserRole = userRole;
            }
            else
            {
                var settings = await _userSettingsManager.GetSettings();
                UserRole = settings.UserRole;
            }
        }
    }
}
