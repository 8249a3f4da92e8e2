/*
 * Home page view model that, on construction, asks the module manager to load VehicleModule and
 * wires one deep-link command into the shared exception stream and busy state. The command reads a
 * pending deep link from storage: a DeepLinkingScreen value plus string data. It maps the screen
 * to a page name, navigates there with the data as parameters, then clears both stored keys.
 * OnNavigatedTo triggers this command on every arrival at the page. InitializeAsync separately
 * starts configuration loading, default-country lookup and an application version check, using
 * static helpers on LoginPageViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.ViewModels.Login;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;

namespace Dalberex.ViewModels
{
    public sealed class CarOwnerHomePageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IStorageManager _storageManager;
        private readonly IApplicationManager _applicationManager;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly INativeService _nativeService;
        private readonly ICountryService _countryService;
        private readonly IIdentityService _identityService;

        /// <summary>
        /// Public, but within this class it is only triggered from OnNavigatedTo.
        /// </summary>
        public ReactiveCommand<Unit, Unit> NavigateToDeepLinkedPagesCommand { get; }

        public CarOwnerHomePageViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IPageDialogService pageDialogService, IExceptionHandler exceptionHandler, IModuleManager moduleManager,
            IStorageManager storageManager, IApplicationManager applicationManager,
            IConfigurationsManager configurationsManager, INativeService nativeService, ICountryService countryService,
            IIdentityService identityService)
            : base(navigationService, cultureManager)
        {
            // Loading is requested only when the module is NotStarted or ReadyForInitialization,
            // so a module in any other state is left alone. Any exception from the lookup or the
            // load is swallowed, so construction still reaches the field assignments below.
            try
            {
                var moduleState = moduleManager.GetModuleState("VehicleModule");
                if (moduleState == ModuleState.NotStarted || moduleState == ModuleState.ReadyForInitialization)
                {
                    moduleManager.LoadModule("VehicleModule");
                }
            }
            catch (Exception)
            {
                // ignored
            }

            _pageDialogService = pageDialogService;
            _storageManager = storageManager;
            _applicationManager = applicationManager;
            _configurationsManager = configurationsManager;
            _nativeService = nativeService;
            _countryService = countryService;
            _identityService = identityService;

            // Each exception pushed into Exceptions goes to the injected handler; the subscription
            // is added to Disposal, so disposing that container ends it.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Built with NoCommandsIsExecuting as its enabling observable and with the same
            // Exceptions stream the handler above listens to.
            NavigateToDeepLinkedPagesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToDeepLinkedPagesCommand, NoCommandsIsExecuting, Exceptions);

            // Ensures that this view model will be busy upon pull-to-refresh to reflect what users will be doing.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Makes sure that if a command is executing, no other commands can be called. This will ensure
            // a focused experience on real async operation happening.
            RegisterNonParallelCommands(
                NavigateToDeepLinkedPagesCommand.IsExecuting);
        }

        /// <summary>
        /// Nothing is navigated or deleted when no screen is stored, when the screen has no target
        /// here, or when the switch throws; in those cases the stored keys remain for a later run.
        /// </summary>
        private async Task ExecuteNavigateToDeepLinkedPagesCommand()
        {
            // Read as a nullable enum so the check below can tell an absent link apart from a real
            // screen value.
            var deepLinkingScreen = await _storageManager.GetItemAsync<DeepLinkingScreen?>("DeepLinkType");
            var deepLinkedDataFromStorage = await _storageManager.GetItemAsync<Dictionary<string, string>>("DeepLinkData");
            // Stored values are strings; copying them into an object-valued dictionary lets enum
            // values be added beside them, and missing data gives an empty dictionary. Example:
            // stored {"id":"42"} becomes {"id":(object)"42"}.
            var deepLinkData = deepLinkedDataFromStorage?.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value) ?? new Dictionary<string, object>();
            string uri = null;

            if (deepLinkingScreen != null)
            {
                switch (deepLinkingScreen)
                {
                    // These screens have no target on this page: uri stays null, so there is no
                    // navigation and the stored link is not cleared.
                    case DeepLinkingScreen.GetVerified:
                    case DeepLinkingScreen.AddSupportingDocument:
                    case DeepLinkingScreen.AddDriverLicense:
                    case DeepLinkingScreen.Wallet:
                    case DeepLinkingScreen.ViewCar:
                    case DeepLinkingScreen.Search:
                        {
                            break;
                        }
                    case DeepLinkingScreen.ReferralCodeViewing:
                        {
                            uri = "Payment_DriverReferralCode";
                            break;
                        }
                    case DeepLinkingScreen.PromoCode:
                        {
                            uri = "Payment_DriverPromotionsAndGifts";
                            break;
                        }
                    case DeepLinkingScreen.AddNationalId:
                        {
                            uri = "Identity_VerifyAccount";
                            break;
                        }
                    case DeepLinkingScreen.AddProfilePicture:
                        {
                            uri = "Identity_ImageAndEmail";
                            break;
                        }
                    case DeepLinkingScreen.CarListing:
                        {
                            uri = "Vehicle_AddVehicleInfo";
                            break;
                        }
                    // Terms opens the aggregate page with no extra entry, while the cases below
                    // open the same page and add their screen under DeepLinkType.
                    case DeepLinkingScreen.Terms:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            break;
                        }
                    case DeepLinkingScreen.PrivacyPolicy:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            // Dictionary.Add throws if the stored data already holds a
                            // DeepLinkType key, which ends the run before navigation. Example:
                            // PrivacyPolicy with stored {"a":"b"} navigates with {"a":"b",
                            // "DeepLinkType": PrivacyPolicy}.
                            deepLinkData.Add("DeepLinkType", DeepLinkingScreen.PrivacyPolicy);
                            break;
                        }
                    case DeepLinkingScreen.RentalAgreement:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            deepLinkData.Add("DeepLinkType", DeepLinkingScreen.RentalAgreement);
                            break;
                        }
                    case DeepLinkingScreen.CancellationPolicy:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            deepLinkData.Add("DeepLinkType", DeepLinkingScreen.CancellationPolicy);
                            break;
                        }
                    case DeepLinkingScreen.InsurancePolicy:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            deepLinkData.Add("DeepLinkType", DeepLinkingScreen.InsurancePolicy);
                            break;
                        }
                    case DeepLinkingScreen.OwnerSupp:
                    case DeepLinkingScreen.DriverSupp:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            // Adds the matched value itself, so OwnerSupp and DriverSupp each
                            // arrive tagged with their own screen.
                            deepLinkData.Add("DeepLinkType", deepLinkingScreen);
                            break;
                        }
                    default:
                        {
                            // Any screen value not listed above throws, ending the run without
                            // navigating or clearing storage.
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }

            if (!string.IsNullOrWhiteSpace(uri))
            {
                await NavigationService.NavigateAsync(uri, deepLinkData.ToNavigationParameters());

                // The keys are removed only after NavigateAsync completes. If navigation throws,
                // the link stays stored and the next OnNavigatedTo tries it again. Removing the
                // keys stops the same link from reopening on a later return to this page.
                await _storageManager.DeleteItemAsync("DeepLinkType");
                await _storageManager.DeleteItemAsync("DeepLinkData");
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // All three tasks start before any await, so they overlap. WhenAll waits for every one
            // of them and rethrows if any fails.
            var ensureConfigurationsLoadedTask = _configurationsManager.EnsureConfigurationsLoaded();
            var getDefaultCountryTask = LoginPageViewModel.GetDefaultCountry(_configurationsManager, _countryService, @override: true);
            var checkApplicationVersionTask = LoginPageViewModel.CheckApplicationVersion(NavigationService, _pageDialogService, _applicationManager, _nativeService, _identityService);
            await Task.WhenAll(ensureConfigurationsLoadedTask, getDefaultCountryTask, checkApplicationVersionTask);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs on every navigation to this page, including returns from other pages, so any
            // link stored since the last visit is acted on.
            NavigateToDeepLinkedPagesCommand.TryExecuteCommand();
        }
    }
}
