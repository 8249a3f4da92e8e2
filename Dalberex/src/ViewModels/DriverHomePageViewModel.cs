/*
 * Home page view model that asks the module manager to load VehicleModule, routes command
 * exceptions to the injected handler, and on every navigation to the page runs a deep-link
 * command. The command reads a stored DeepLinkingScreen value and string data, picks a page name
 * for the screen, navigates there with the data plus any extra entries as parameters, and only
 * then deletes both storage keys. Here most screens have a target, and ViewCar and Search add
 * vehicle-module enum values to the parameters. InitializeAsync runs the base initialization
 * first, then concurrently loads configurations, looks up the default country and checks the
 * application version.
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
    public sealed class DriverHomePageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IStorageManager _storageManager;
        private readonly IApplicationManager _applicationManager;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly INativeService _nativeService;
        private readonly ICountryService _countryService;
        private readonly IIdentityService _identityService;

        public ReactiveCommand<Unit, Unit> NavigateToDeepLinkedPagesCommand { get; }

        public DriverHomePageViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IPageDialogService pageDialogService, IExceptionHandler exceptionHandler, IModuleManager moduleManager,
            IStorageManager storageManager, IApplicationManager applicationManager,
            IConfigurationsManager configurationsManager, INativeService nativeService, ICountryService countryService,
            IIdentityService identityService)
            : base(navigationService, cultureManager)
        {
            // Loading is requested only for a module that is NotStarted or ReadyForInitialization.
            // Exceptions from the lookup or the load are discarded, so the constructor always goes
            // on to store its dependencies and build the command.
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

            // Every exception emitted on Exceptions is passed to the handler; the subscription
            // lives in Disposal and ends when that container is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Enabled through NoCommandsIsExecuting and given the same Exceptions stream that the
            // handler above subscribes to.
            NavigateToDeepLinkedPagesCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToDeepLinkedPagesCommand, NoCommandsIsExecuting, Exceptions);
            
            // Ensures that this view model will be busy upon pull-to-refresh to reflect what users will be doing.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Makes sure that if a command is executing, no other commands can be called. This will ensure
            // a focused experience on real async operation happening.
            RegisterNonParallelCommands(
                NavigateToDeepLinkedPagesCommand.IsExecuting);
        }

        /// <summary>
        /// Navigation and cleanup happen only when a non-blank page name is chosen. An absent
        /// screen, a screen without a target, or a throw in the switch leaves both stored keys in
        /// place for the next run.
        /// </summary>
        private async Task ExecuteNavigateToDeepLinkedPagesCommand()
        {
            var deepLinkingScreen = await _storageManager.GetItemAsync<DeepLinkingScreen?>("DeepLinkType");
            var deepLinkedDataFromStorage = await _storageManager.GetItemAsync<Dictionary<string, string>>("DeepLinkData");
            // Converts stored string values to object values so enum entries can be added later,
            // or starts empty when no data is stored. Example: {"code":"X1"} becomes
            // {"code":(object)"X1"}.
            var deepLinkData = deepLinkedDataFromStorage?.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value) ?? new Dictionary<string, object>();
            string uri = null;

            if (deepLinkingScreen != null)
            {
                switch (deepLinkingScreen)
                {
                    // Only Wallet and CarListing lack a target on this page; uri stays null, so
                    // the link is neither followed nor cleared.
                    case DeepLinkingScreen.Wallet:
                    case DeepLinkingScreen.CarListing:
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
                    // GetVerified and AddSupportingDocument, below, have their own targets on this
                    // page rather than being ignored.
                    case DeepLinkingScreen.GetVerified:
                        {
                            uri = "Identity_GetApproved";
                            break;
                        }
                    case DeepLinkingScreen.AddNationalId:
                        {
                            uri = "Identity_VerifyAccount";
                            break;
                        }
                    case DeepLinkingScreen.AddSupportingDocument:
                        {
                            uri = "Payment_PreferredPaymentMethod";
                            break;
                        }
                    case DeepLinkingScreen.AddDriverLicense:
                        {
                            uri = "Identity_DrivingLicense";
                            break;
                        }
                    case DeepLinkingScreen.AddProfilePicture:
                        {
                            uri = "Identity_ImageAndEmail";
                            break;
                        }
                    case DeepLinkingScreen.ViewCar:
                        {
                            uri = "Vehicle_BrowseVehicleDetails";
                            // Tells the vehicle details page which mode to open in. Add throws if
                            // the stored data already has a BrowseVehicleDetailsMode key, ending
                            // the run before navigation.
                            deepLinkData.Add("BrowseVehicleDetailsMode", Dalberex.Modules.Vehicle.Enums.BrowseVehicleDetailsMode.FromBrowseMode);
                            break;
                        }
                    case DeepLinkingScreen.Terms:
                        {
                            // Plain Terms adds no DeepLinkType entry; the policy cases below reuse
                            // the same page name and add the screen under DeepLinkType.
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            break;
                        }
                    case DeepLinkingScreen.PrivacyPolicy:
                        {
                            uri = "Dalberex_TermsAndConditionsAggregate";
                            // Example: PrivacyPolicy with stored {"a":"b"} navigates to the
                            // aggregate page with {"a":"b", "DeepLinkType": PrivacyPolicy}. A
                            // stored DeepLinkType data key would make Add throw.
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
                            // Stores whichever of OwnerSupp or DriverSupp matched, so one case
                            // serves both.
                            deepLinkData.Add("DeepLinkType", deepLinkingScreen);
                            break;
                        }
                    case DeepLinkingScreen.Search:
                        {
                            uri = "Vehicle_BrowseVehicle";
                            // Marks the vehicle list as opened from a deep link; this is the only
                            // place on this page that adds BrowseVehicleListPages.
                            deepLinkData.Add("BrowseVehicleListPages", Dalberex.Modules.Vehicle.Enums.BrowseVehicleListPages.DeepLink);
                            break;
                        }
                    default:
                        {
                            // Screen values missing from every case above throw here, so nothing
                            // is navigated or deleted.
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }

            if (!string.IsNullOrWhiteSpace(uri))
            {
                await NavigationService.NavigateAsync(uri, deepLinkData.ToNavigationParameters());

                // Deletion follows a completed navigation, so a navigation that throws leaves the
                // link to be retried on the next OnNavigatedTo. Clearing it prevents the same link
                // from reopening when the user returns here.
                await _storageManager.DeleteItemAsync("DeepLinkType");
                await _storageManager.DeleteItemAsync("DeepLinkData");
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Base initialization finishes before the three tasks below start.
            await base.InitializeAsync(parameters);

            // The three tasks are created before awaiting, so they run at the same time. WhenAll
            // completes when all have finished and rethrows if any failed.
            var ensureConfigurationsLoadedTask = _configurationsManager.EnsureConfigurationsLoaded();
            var getDefaultCountryTask = LoginPageViewModel.GetDefaultCountry(_configurationsManager, _countryService, @override: true);
            var checkApplicationVersionTask = LoginPageViewModel.CheckApplicationVersion(NavigationService, _pageDialogService, _applicationManager, _nativeService, _identityService);
            await Task.WhenAll(ensureConfigurationsLoadedTask, getDefaultCountryTask, checkApplicationVersionTask);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Triggered on every arrival at this page, so a link stored since the previous visit
            // is handled without any user action.
            NavigateToDeepLinkedPagesCommand.TryExecuteCommand();
        }
    }
}
