/*
 * Bootstraps the Xamarin.Forms app on Prism with a DryIoc container. The constructor starts App
 * Center and Segment and subscribes to role-switch requests. Prism then builds the process-wide
 * container, registers services, pages and modules once, and calls OnInitialized, which picks the
 * first screen from stored user settings and the session state. Event handlers keep the stored
 * document-verification flags in step with server events. Incoming app links are parsed into a
 * route and parameters. They are either handed to an open page, navigated to directly, or saved to
 * local storage under DeepLinkType and DeepLinkData.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Core.FE.XAM;
using Core.FE.XAM.Events;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Dalberex.Common;
using Dalberex.Common.Constants;
using Dalberex.Common.Enums;
using Dalberex.Common.Events;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Extensions;
using Dalberex.Modules.Identity;
using Dalberex.Modules.Identity.Extensions;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Messaging;
using Dalberex.Modules.Messaging.Extensions;
using Dalberex.Modules.Payment;
using Dalberex.Modules.Payment.Extensions;
using Dalberex.Modules.Vehicle;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Resources;
using Dalberex.ViewModels;
using Dalberex.ViewModels.DriverSideMenu;
using Dalberex.ViewModels.Faq;
using Dalberex.ViewModels.HelpCenter;
using Dalberex.ViewModels.IntroPages;
using Dalberex.ViewModels.LandingPage;
using Dalberex.ViewModels.SideMenu;
using Dalberex.ViewModels.TermsAndConditions;
using Dalberex.Views;
using Dalberex.Views.DriverSideMenu;
using Dalberex.Views.Faq;
using Dalberex.Views.HelpCenter;
using Dalberex.Views.Helpers;
using Dalberex.Views.LandingPage;
using Dalberex.Views.OnBoarding;
using Dalberex.Views.SideMenu;
using Dalberex.Views.TermsAndConditions;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using EnumsNET;
using Xamarin.Essentials;
using XamarinSegment = Segment.Analytics;
using Segment.Model;
using Xamarin.Forms.Maps;

[assembly: XamlCompilation (XamlCompilationOptions.Compile)]
namespace Dalberex
{
    public sealed partial class App : PrismApplication
    {
        #region Singletons

        /// <summary>
        /// One container for the whole process, created lazily by CreateDalberexContainerExtension
        /// and kept across App instances.
        /// </summary>
        static DryIocContainerExtension _singletonContainer;
        /// <summary>
        /// Cleared by OnInitialized. While it is false, RegisterRequiredTypes and RegisterTypes
        /// return at once, so a later App instance that reuses the static container does not
        /// register everything a second time.
        /// </summary>
        static bool _firstRun = true;
        /// <summary>
        /// Each of these accessors resolves from the current App's container on every read and
        /// caches nothing. They return null when no App is current.
        /// </summary>
        static ISessionManager SessionManager => Current?.Container.Resolve<ISessionManager>();
        static IUserSettingsManager UserSettingsManager => Current?.Container.Resolve<IUserSettingsManager>();
        static IPageDialogService PageDialogService => Current?.Container.Resolve<IPageDialogService>();
        static IIdentityService IdentityService => Current?.Container.Resolve<IIdentityService>();
        public static ILoginManager LoginManager => Current?.Container.Resolve<ILoginManager>();

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Current so callers get this App type. The cast yields null if the running
        /// application is some other type.
        /// </summary>
        public static new App Current => PrismApplicationBase.Current as App;

        /// <summary>
        /// True only when the user is at the root of every navigation level above the current page,
        /// meaning a back press has nothing left to pop or close.
        /// </summary>
        public bool PromptToExit
        {
            get
            {
                // Maps each page in the tree to its INavigation. Every parent returned below must
                // be a key here, or the indexer throws KeyNotFoundException.
                IDictionary<Page, INavigation> dictionary = MainPage.GetAllINavigationInstancesDictionary();
                // Walks from the currently shown page up through its parents and pairs each one
                // with its navigation object.
                IEnumerable<KeyValuePair<Page, INavigation>> pageNavigations = MainPage
                                                                              .GetCurrentPage()
                                                                              .GetAllPageParents()
                                                                              .Select(page => new KeyValuePair<Page, INavigation>(page, dictionary[page]));

                // Every level must pass three checks: no modal pages, no flyout with its menu
                // open, and at most one page on its stack. A single pushed page anywhere makes the
                // result false.
                return pageNavigations
                      .All(kvp => kvp.Value.ModalStack.Count == 0 &&
                                  (!(kvp.Key is FlyoutPage flyout) || !flyout.IsPresented) &&
                                  kvp.Value.NavigationStack.Count <= 1);
            }
        }

        #endregion

        #region Constructors

        public App() : this(null)
        {
        }

        /// <summary>
        /// Runs after the Prism base constructor, which has already built the container, so
        /// SubscribeToAppEvents can resolve the event aggregator here.
        /// </summary>
        public App([AllowNull] IPlatformInitializer initializer) : base(initializer)
        {
            PerformanceExtensions.EnsureInitialized();

            // The outer reference times the whole constructor, and the named inner section times
            // only the three setup calls.
            Performance.Start(out string perfRef);
            Performance.Start(perfRef, "Initializing  Stuff");

            SubscribeToAppEvents();
            InitializeAppCenter();
            InitializeSegment();

            Performance.Stop(perfRef, "Initializing  Stuff");
            Performance.Stop(perfRef);

            // The condition never holds for a real clock, so the two calendars are never built.
            // The branch only keeps references to the Hijri and Um al-Qura calendar types in the
            // code.
            EnsureCalendarNotLinkedOut();

            // Prints the timings collected by the Performance provider, including the sections
            // started above.
            PerformanceExtensions.DebugStats(Performance.Provider);
        }

        static void InitializeSegment() => XamarinSegment.Initialize("YOUR_SEGMENT_WRITE_KEY");

        /// <summary>
        /// Starts App Center with its Analytics and Crashes services, one secret per platform, at
        /// verbose logging.
        /// </summary>
        static void InitializeAppCenter()
        {
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;
            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;",
                            typeof(Analytics),
                            typeof(Crashes));
        }

        static void EnsureCalendarNotLinkedOut()
        {
            if (DateTime.Now.Ticks <= 0)
            {
                _ = new System.Globalization.HijriCalendar();
                _ = new System.Globalization.UmAlQuraCalendar();
            }
        }
        #endregion

        /// <summary>
        /// Registers the Syncfusion license. OnInitialized calls this before InitializeComponent so
        /// the key is in place before XAML creates any controls.
        /// </summary>
        static void InitializeSyncfusion()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
        }

        /// <summary>
        /// Prism's CreateContainerExtension routes through here, and the method is public so other
        /// code can reach the same container.
        /// </summary>
        public static IContainerExtension CreateDalberexContainerExtension()
        {
            // The ??= creates the container on the first call only. Every later call, from any App
            // instance, returns that same object.
            return _singletonContainer ??= new DryIocContainerExtension(new DryIoc.Container(DryIocContainerExtension.DefaultRules, null));
        }

        /// <summary>
        /// Adds a map span centred on the given latitude and longitude with a 1 km radius, stored
        /// under the resource key DefaultLocation.
        /// </summary>
        void AddCairoToResources()
        {
            Resources.Add("DefaultLocation", MapSpan.FromCenterAndRadius(new Position(30.0595581, 31.2234448), Distance.FromKilometers(1)));
        }

        /// <summary>
        /// Asks the user to confirm leaving and returns true on the exit button. With no MainPage
        /// there is nothing to show, so it returns true straight away.
        /// </summary>
        public async Task<bool> ShouldExit()
        {
            if (MainPage != null)
                return await MainPage.DisplayAlert(Core.FE.XAM.Resources.AppResource.exitTheAppConfirmationQuestion, Core.FE.XAM.Resources.AppResource.exitTheAppConfirmationQuestion, Core.FE.XAM.Resources.AppResource.exit, Core.FE.XAM.Resources.AppResource.cancel);

            return true;
        }

        /// <summary>
        /// Handles a navigation failure raised on NavigationErrorEvent, using the services of the
        /// view model on the last page in the navigation dictionary.
        /// </summary>
        void OnNavigationError(INavigationError navigationError)
        {
            IDictionary<Page, INavigation> dictionary = MainPage.GetAllINavigationInstancesDictionary();
            // Casting to a nullable pair lets LastOrDefault return null for an empty dictionary
            // instead of a default pair with a null page.
            KeyValuePair<Page, INavigation>? navigationInstance = dictionary.Cast<KeyValuePair<Page, INavigation>?>().LastOrDefault();
            INavigationService navigationService = null;
            IPageDialogService pageDialogService = null;

            // Each service is taken only if the page's BindingContext implements the matching
            // holder interface. Otherwise it stays null and is passed to Handle as null.
            if (navigationInstance.HasValue)
            {
                KeyValuePair<Page, INavigation> innermost = navigationInstance.Value;
                if (innermost.Key.BindingContext is INavigationServiceHolder navigationServiceHolder)
                    navigationService = navigationServiceHolder.NavigationService;
                if (innermost.Key.BindingContext is IPageDialogServiceHolder pageDialogServiceHolder)
                    pageDialogService = pageDialogServiceHolder.PageDialogService;
            }

            // After the exception is handled, any loading indicator on that same view model is
            // hidden, so the screen is not left blocked by a spinner.
            navigationError.Exception.Handle(navigationService, pageDialogService);
            (((navigationInstance.HasValue) ? navigationInstance.GetValueOrDefault().Key.BindingContext : null) as ILoadingIndicatorHolder)?.HideLoading();

            // Pauses only under an attached debugger, so a navigation error can be inspected where
            // it happened. Release runs do not pause.
            if (Debugger.IsAttached)
                Debugger.Break();
        }

        void SubscribeToAppEvents()
        {
            IEventAggregator eventAggregator = Container.Resolve<IEventAggregator>();

            // ThreadOption.UIThread runs the handler on the UI thread, which ChangeUserRole needs
            // because it shows dialogs and navigates.
            eventAggregator.GetEvent<SwitchRoleEvent>()
                           .Subscribe(async (userRole) => await ChangeUserRole(userRole), ThreadOption.UIThread);
        }

        /// <summary>
        /// Switches the user between driver and car owner after the user confirms. If the user
        /// already holds the role, only the local settings change. Otherwise the server is asked to
        /// switch and the user is sent to log in again.
        /// </summary>
        async Task ChangeUserRole(UserRole userRole)
        {
            try
            {
                var userSettingsManager = UserSettingsManager;
                // Settings are read once, and both branches change this object before writing it
                // back with UpdateProfile.
                UserSettings userSettings = await userSettingsManager.GetSettings();
                switch (userRole)
                {
                    // The guard is checked only when userRole is CarOwner, so exactly one
                    // confirmation dialog appears. If the user cancels, no case matches and
                    // nothing changes.
                    case UserRole.CarOwner when await PageDialogService.DisplayAlertAsync(null, AppResource.switchRoleToOwnerToProceed, AppResource.ok, AppResource.cancel):
                        // The role is already on the account, so the method saves the active role
                        // locally and resets navigation to the owner home. It makes no server
                        // call.
                        if (userSettings.UserRoles.Contains(userRole))
                        {
                            userSettings.UserRole = userRole;
                            await userSettingsManager.UpdateProfile(userSettings);
                            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                            return;
                        }


                        // The driver profile is fetched only to read UberProfile.UberId. That
                        // value is null when the profile has no UberProfile, and the null is
                        // passed on to SwitchRole.
                        Core.FE.XAM.Models.BaseResponse<DriverProfile> profile = await IdentityService.GetDriverProfile(userSettings.UserId);
                        string uberID = profile.Data.UberProfile?.UberId;

                        // The role goes to the server as its EnumsNET Description text. The
                        // absolute path that follows clears the stack and sends the user to log in
                        // with the new role.
                        await IdentityService.SwitchRole(UserRole.CarOwner.AsString(EnumFormat.Description), uberID);
                        userSettings.UserRole = userRole;
                        await userSettingsManager.UpdateProfile(userSettings);
                        await NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
                        break;
                    // This mirrors the owner branch, but the SwitchRole call below passes no id.
                    case UserRole.Driver when await PageDialogService.DisplayAlertAsync(null, AppResource.switchRoleToDriverToProceed, AppResource.ok, AppResource.cancel):
                        {
                            if (userSettings.UserRoles.Contains(userRole))
                            {
                                userSettings.UserRole = userRole;
                                await userSettingsManager.UpdateProfile(userSettings);
                                await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                                return;
                            }

                            // Unlike the owner path, no profile lookup is made before asking the
                            // server to switch.
                            await IdentityService.SwitchRole(UserRole.Driver.AsString(EnumFormat.Description));
                            userSettings.UserRole = userRole;
                            await userSettingsManager.UpdateProfile(userSettings);
                            await NavigationService.NavigateAsync("/NavigationPage/Identity_Login");
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                // Any failure in the dialogs, settings, service calls or navigation ends up here,
                // so the subscriber never throws back into the event aggregator.
                exception.Handle(NavigationService, PageDialogService);
            }
        }
        #region Overridden Methods
        /// <summary>
        /// Hooks the app-wide events after base initialization. The nine document handlers share
        /// one pattern: load settings, set the submitted and verified flags and the status, then
        /// save.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            IEventAggregator eventAggregator = Container.Resolve<IEventAggregator>();

            // Routes every navigation failure published on the aggregator to OnNavigationError.
            eventAggregator.GetEvent<NavigationErrorEvent>().Subscribe(OnNavigationError);

            // On rejection the document counts as neither submitted nor verified, so the user has
            // to submit it again.
            eventAggregator.GetEvent<IdentificationDocumentRejected>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsIdentificationVerified = false;
                userSettings.IsIdentificationSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Rejected;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            // An expired document is reset the same way as a rejected one, but the stored status
            // is Expired.
            eventAggregator.GetEvent<IdentificationDocumentExpired>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsIdentificationVerified = false;
                userSettings.IsIdentificationSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Expired;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            // On verification both flags are set to true, since a verified document must also have
            // been submitted.
            eventAggregator.GetEvent<IdentificationDocumentVerified>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsIdentificationVerified = true;
                userSettings.IsIdentificationSubmitted = true;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Verified;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            // The driving-license handlers change the driver-license flags. The status they write
            // is IdentificationDocumentVerificationStatus, the same property the identification
            // handlers use.
            eventAggregator.GetEvent<DrivingLicenseDocumentRejected>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsDriverLicenseVerified = false;
                userSettings.IsDriverLicenseSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Rejected;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            eventAggregator.GetEvent<DrivingLicenseDocumentExpired>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsDriverLicenseVerified = false;
                userSettings.IsDriverLicenseSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Expired;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            eventAggregator.GetEvent<DrivingLicenseDocumentVerified>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsDriverLicenseVerified = true;
                userSettings.IsDriverLicenseSubmitted = true;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Verified;
                await UserSettingsManager.UpdateProfile(userSettings);
            });


            // The supporting-document handlers follow the same pattern with their own flags and
            // write the same shared status property.
            eventAggregator.GetEvent<SupportingDocumentRejected>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsSupportingDocumentVerified = false;
                userSettings.IsSupportingDocumentSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Rejected;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            eventAggregator.GetEvent<SupportingDocumentExpired>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsSupportingDocumentVerified = false;
                userSettings.IsSupportingDocumentSubmitted = false;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Expired;
                await UserSettingsManager.UpdateProfile(userSettings);
            });

            eventAggregator.GetEvent<SupportingDocumentVerified>().Subscribe(async () =>
            {
                UserSettings userSettings = await UserSettingsManager.GetSettings();
                userSettings.IsSupportingDocumentVerified = true;
                userSettings.IsSupportingDocumentSubmitted = true;
                userSettings.IdentificationDocumentVerificationStatus = VerificationStatus.Verified;
                await UserSettingsManager.UpdateProfile(userSettings);
            });
        }

        /// <summary>
        /// Prism calls this after the container and modules are ready. It is async void, so
        /// exceptions thrown after the first await are not returned to any caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Cleared here so that a later App instance on the same static container skips
            // registration.
            _firstRun = false;

            PerformanceExtensions.EnsureInitialized();

            InitializeSyncfusion();

            Performance.Start(out string perfRef);
            Performance.Start(perfRef, "Initializing Component");

            // Loads the XAML resources. The default map location is added only afterwards.
            InitializeComponent();
            AddCairoToResources();

            Performance.Stop(perfRef, "Initializing Component");

            Performance.Start(perfRef, "Setting Segment Options");

            // The native service supplies the device id used in the Segment context below.
            INativeService nativeService = Container.Resolve<INativeService>();

            Options options = new Options()
            {
                AnonymousId = Dalberex.Common.Settings.Settings.SegmentAnonymousId
            };

            // The same DeviceId fills both id and advertisingId. The device type is the
            // Xamarin.Forms platform name.
            options.Context.Add("device",
                                new Dict()
                                {
                          { "id", nativeService.DeviceId },
                          { "advertisingId", nativeService.DeviceId },
                          { "type", Device.RuntimePlatform }
                                });

            options.Context.Add("app",
                                new Dict()
                                {
                          { "namespace", AppInfo.PackageName },
                          { "version", AppInfo.BuildString }
                                });
            options.Context.Add("os",
                                new Dict()
                                {
                          { "name", Xamarin.Essentials.DeviceInfo.Model },
                          { "version", Xamarin.Essentials.DeviceInfo.VersionString }
                                });

            // The options are stored in static Settings so Segment calls made elsewhere can attach
            // this context.
            Dalberex.Common.Settings.Settings.SegmentContext = options;

            Performance.Stop(perfRef, "Setting Segment Options");

            Performance.Start(perfRef, "Getting Cache");

            // The settings read decides the start screen. It is timed as Getting Cache.
            UserSettings userSettings = await UserSettingsManager.GetSettings();

            Performance.Stop(perfRef, "Getting Cache");

            // Local helper that times each start-up navigation under the same perfRef as the rest
            // of OnInitialized.
            async Task NavigateTracked(string path)
            {
                Performance.Start(perfRef, "Navigating");
                // Sets a blank page as MainPage just before the absolute navigation replaces it
                // with the chosen stack.
                MainPage = new Page();
                await NavigationService.NavigateAsync(path);
                Performance.Stop(perfRef, "Navigating");
            }

            // The checks run in order: first launch shows onboarding, then a logged-out user gets
            // the landing page, then an expired session goes to login, and only a live session
            // tries a token login.
            if (userSettings.IsFirstTime)
            {
                await NavigateTracked("/NavigationPage/Dalberex_OnBoardingPage");
            }
            else if (!userSettings.IsLoggedIn)
            {
                await NavigateTracked("/NavigationPage/Dalberex_LandingPage");
            }
            else
            {
                // Reached only when the user is logged in. An expired session skips the token
                // login and goes straight to the login page.
                bool isSessionExpired = await SessionManager.IsSessionExpired();

                if (isSessionExpired)
                {
                    await NavigateTracked("/NavigationPage/Identity_Login");
                }
                else
                {
                    // Only the second item of the returned tuple is used: the role to open. If it
                    // is null, the user goes to login.
                    var (_, loginNavigation) = await LoginManager.LoginFromAccessToken();

                    if (loginNavigation.HasValue)
                    {
                        // Example: a returned Driver opens Dalberex_DriverHome. Any role other
                        // than Driver or CarOwner falls to default and opens the login page.
                        switch (loginNavigation)
                        {
                            case UserRole.Driver:
                                await NavigateTracked("/NavigationPage/Dalberex_DriverHome");
                                break;
                            case UserRole.CarOwner:
                                await NavigateTracked("/NavigationPage/Dalberex_CarOwnerHome");
                                break;
                            default:
                                await NavigateTracked("/NavigationPage/Identity_Login");
                                break;
                        }
                    }
                    else
                    {
                        await NavigateTracked("/NavigationPage/Identity_Login");
                    }
                }
            }

            Performance.Stop(perfRef);
        }

        /// <summary>
        /// Prism's own services are registered on the first run only. The container outlives the
        /// App instance, so repeating this would register them twice.
        /// </summary>
        protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            if (!_firstRun) 
                return;
            containerRegistry.RegisterNonBackgroundPrismServices();
        }

        /// <summary>
        /// Registers all services and navigation routes once per process. The route keys given here
        /// are the strings used by NavigateAsync in this class, so renaming one breaks those paths.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            if (!_firstRun) 
                return;

            //Register General Services
            containerRegistry.RegisterNonBackgroundCoreServices();
            containerRegistry.RegisterNonBackgroundMessagingServices();
            containerRegistry.RegisterNonBackgroundPaymentServices();
            containerRegistry.RegisterNonBackgroundIdentityServices();
            containerRegistry.RegisterNonBackgroundVehicleServices();
            containerRegistry.RegisterNonBackgroundCommonServices();
            containerRegistry.RegisterNonBackgroundDalberexServices();

            containerRegistry.RegisterRegionServices();

            // NavigationPage is the first segment of every absolute path here, so each start
            // screen opens inside a navigation stack.
            containerRegistry.RegisterForNavigation<NavigationPage>("NavigationPage");
            containerRegistry.RegisterForNavigation<OnBoardingPage, OnBoardingPageViewModel>("Dalberex_OnBoardingPage");
            containerRegistry.RegisterForNavigation<LandingPage, LandingPageViewModel>("Dalberex_LandingPage");
            containerRegistry.RegisterForNavigation<DriverHomePage, DriverHomePageViewModel>("Dalberex_DriverHome");
            containerRegistry.RegisterForNavigation<CarOwnerHomePage, CarOwnerHomePageViewModel>("Dalberex_CarOwnerHome");
            containerRegistry.RegisterForNavigation<DriverMorePage, DriverMorePageViewModel>("Dalberex_DriverMore");
            containerRegistry.RegisterForNavigation<MorePage, MorePageViewModel>("Dalberex_More");
            containerRegistry.RegisterForNavigation<FaqPage, FaqPageViewModel>("Dalberex_Faq");
            containerRegistry.RegisterForNavigation<FaqTopicPage, FaqTopicPageViewModel>("Dalberex_FaqTopic");
            containerRegistry.RegisterForNavigation<FaqQuestionPage, FaqQuestionPageViewModel>("Dalberex_FaqQuestion");
            containerRegistry.RegisterForNavigation<HowDalberexWorksPage, HowDalberexWorksPageViewModel>("Dalberex_HowDalberexWorks");
            containerRegistry.RegisterForNavigation<HowFawryWorksPage, HowFawryWorksPageViewModel>("Dalberex_HowFawryWorks");
            containerRegistry.RegisterForNavigation<InsurancePage, InsurancePageViewModel>("Dalberex_Insurance");
            containerRegistry.RegisterForNavigation<TermsAndConditionsPage, TermsAndConditionsPageViewModel>("Dalberex_TermsAndConditions");
            // The owner, driver, privacy and insurance terms pages all share
            // TermsAndConditionsPageViewModel, so one view model serves several document pages.
            containerRegistry.RegisterForNavigation<OwnersSupplementalPage, TermsAndConditionsPageViewModel>("Dalberex_OwnersSupplementalTerms");
            containerRegistry.RegisterForNavigation<PrivacyPolicyPage, TermsAndConditionsPageViewModel>("Dalberex_PrivacyPolicy");
            containerRegistry.RegisterForNavigation<InsurancePolicyPage, TermsAndConditionsPageViewModel>("Dalberex_InsurancePolicy");
            containerRegistry.RegisterForNavigation<DryversSupplementalPage, TermsAndConditionsPageViewModel>("Dalberex_DryversSupplemental");
            containerRegistry.RegisterForNavigation<LegalContractsPage, LegalContractsPagePageViewModel>("Dalberex_LegalContracts");
            containerRegistry.RegisterForNavigation<AcceptTermsAndConditionsPage, AcceptTermsAndConditionsPageViewModel>("Dalberex_AcceptTerms");
            containerRegistry.RegisterForNavigation<TermsAndConditionsAggregatePage, TermsAndConditionsAggregatePageViewModel>("Dalberex_TermsAndConditionsAggregate");
            containerRegistry.RegisterForNavigation<StaticHtmlViewerPage, StaticHtmlViewerPageViewModel>("Dalberex_StaticHtmlViewer");
            containerRegistry.RegisterForNavigation<HelpCenterPage, HelpCenterPageViewModel>("Dalberex_HelpCenter");
            containerRegistry.RegisterForNavigation<GeneralInquiryPage, GeneralInquiryPageViewModel>("Dalberex_GeneralInquiry");
            containerRegistry.RegisterForNavigation<SpecificGeneralInquiryPage, SpecificGeneralInquiryPageViewModel>("Dalberex_SpecificGeneralInquiry");
            containerRegistry.RegisterForNavigation<IncentiveHelpPage, IncentiveHelpPageViewModel>("Dalberex_IncentiveDetails");
            containerRegistry.RegisterForNavigation<CarouselImagePreviewPage, CarouselImagePreviewPageViewModel>("Dalberex_CarouselImagePreview");
            containerRegistry.RegisterForNavigation<ImagePreviewPage, ImagePreviewPageViewModel>("Dalberex_ImagePreview");
            containerRegistry.RegisterForNavigation<ManagePaymentMethodsPage, ManagePaymentMethodsPageViewModel>("Dalberex_ManagePaymentMethods");
            // No view model type is paired with this page in this call.
            containerRegistry.RegisterForNavigation<ProviderLoginPage>("Dalberex_ProviderLoginPage");
        }

        /// <summary>
        /// Sends Prism's container creation to the shared static container, so every App instance
        /// uses the same one.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension()
        {
            return CreateDalberexContainerExtension();
        }

        /// <summary>
        /// Declares six modules and their dependencies. Prism initializes each WhenAvailable module
        /// at start-up, after the modules it names.
        /// </summary>
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);

            Type coreModuleType = typeof(CoreModule);
            Type commonModuleType = typeof(CommonModule);
            Type identityModuleType = typeof(IdentityModule);
            Type vehicleModuleType = typeof(VehicleModule);
            Type messagingModuleType = typeof(MessagingModule);
            Type paymentModuleType = typeof(PaymentModule);

            // CoreModule depends on nothing, so it is initialized first. The dependency strings
            // below must match these nameof names exactly.
            moduleCatalog.AddModule(new ModuleInfo(nameof(CoreModule), coreModuleType.AssemblyQualifiedName)
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
            // CommonModule needs only CoreModule. Identity, Messaging and Payment need both Core
            // and Common.
            moduleCatalog.AddModule(new ModuleInfo(nameof(CommonModule), commonModuleType.AssemblyQualifiedName, new[] { nameof(CoreModule) })
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
            moduleCatalog.AddModule(new ModuleInfo(nameof(IdentityModule), identityModuleType.AssemblyQualifiedName, new[] { nameof(CoreModule), nameof(CommonModule) })
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
            // VehicleModule is the only module that also waits for IdentityModule.
            moduleCatalog.AddModule(new ModuleInfo(nameof(VehicleModule), vehicleModuleType.AssemblyQualifiedName, new[] { nameof(CoreModule), nameof(CommonModule), nameof(IdentityModule) })
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
            moduleCatalog.AddModule(new ModuleInfo(nameof(MessagingModule), messagingModuleType.AssemblyQualifiedName, new[] { nameof(CoreModule), nameof(CommonModule) })
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
            moduleCatalog.AddModule(new ModuleInfo(nameof(PaymentModule), paymentModuleType.AssemblyQualifiedName, new[] { nameof(CoreModule), nameof(CommonModule) })
            {
                InitializationMode = InitializationMode.WhenAvailable
            });
        }

        /// <summary>
        /// OnStart, OnSleep and OnResume all empty the lookup cache, so any lookup data used after
        /// a start, sleep or resume is fetched again.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            ILookups lookups = Container.Resolve<ILookups>();
            lookups.ClearLookups();
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            ILookups lookups = Container.Resolve<ILookups>();
            lookups.ClearLookups();
        }

        protected override void OnResume()
        {
            base.OnResume();

            ILookups lookups = Container.Resolve<ILookups>();
            lookups.ClearLookups();
        }

        /// <summary>
        /// Handles an app link by reading its type query value. The link is either applied to a
        /// matching open page, navigated to for a signed-in user of the right role, or saved to
        /// local storage. An empty or unknown type does nothing beyond the lifecycle message. The
        /// method is async void, so a failure after the first await does not reach a caller.
        /// </summary>
        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            // Tells MessagingCenter subscribers that the app was opened from a deep link. This
            // message goes out before the query is even checked.
            MessagingCenter.Send(new Dalberex.Common.Utilities.AppLifecycle { IsOpenFromDeeplink = true }, Dalberex.Common.Utilities.AppLifecycle.LifeCycleEventKey);

            // ParseQueryString merges repeated keys into one comma-joined value, so AllKeys has no
            // duplicates.
            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(uri.Query);

            IEnumerable<KeyValuePair<string, string>> nameValueEnumerableCollection =
                nameValueCollection.AllKeys.Select(key => new KeyValuePair<string, string>(key, nameValueCollection[key]));

            // Example: the query ?type=promo&code=X gives {type: promo, code: X}. The same string
            // pairs are what ApplyDeepLink and the saved DeepLinkData receive.
            var collection = nameValueEnumerableCollection.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // Without a non-blank type value the method ends here and does nothing else.
            if (collection.TryGetValue("type", out string rqType))
            {
                if (!string.IsNullOrWhiteSpace(rqType))
                {
                    // The session is fetched up front. Whether it is anonymous decides whether a
                    // direct navigation is allowed.
                    Core.FE.XAM.Models.UserSession currentSession = await SessionManager.GetCurrentSession();

                    bool sendNotification = false;
                    bool saveInLocalStorage = false;
                    IStorageManager dalberexLocalStorageManager = null;

                    // Maps every route the switch can choose to its page type, so the open-page
                    // lookup below finds a type for any route that was set.
                    var nameToPageTypeDict = new Dictionary<string, Type>
                    {
                        { "Payment_DriverReferralCode", typeof(Dalberex.Modules.Payment.Views.Driver.DriverReferralCodePage) },
                        { "Payment_DriverPromotionsAndGifts", typeof(Dalberex.Modules.Payment.Views.Driver.DriverPromotionsAndGiftsPage) },
                        { "Identity_GetApproved", typeof(Dalberex.Modules.Identity.Views.Profile.GetApprovedPage) },
                        { "Identity_VerifyAccount", typeof(Dalberex.Modules.Identity.Views.Signup.VerifyAccountPage) },
                        { "Payment_PreferredPaymentMethod", typeof(Dalberex.Modules.Payment.Views.PreferredPaymentMethodPage) },
                        { "Identity_DrivingLicense", typeof(Dalberex.Modules.Identity.Views.Profile.DrivingLicensePage) },
                        { "Identity_ImageAndEmail", typeof(Dalberex.Modules.Identity.Views.Profile.ImageAndEmailPage) },
                        { "Vehicle_BrowseVehicle", typeof(Dalberex.Modules.Vehicle.Views.BrowseVehicle.BrowseVehicleListPage) },
                        { "Vehicle_AddVehicleInfo", typeof(Dalberex.Modules.Vehicle.Views.AddVehicle.AddVehicleInfoPage) },
                        { "Vehicle_BrowseVehicleDetails", typeof(Dalberex.Modules.Vehicle.Views.BrowseVehicle.BrowseVehicleDetailsPage) },
                        { "Dalberex_TermsAndConditionsAggregate", typeof(Dalberex.Views.TermsAndConditionsAggregatePage) }
                    };

                    // Stays null for any type value not listed in the switch. In that case neither
                    // flag below is set and nothing more happens.
                    string route = null;

                    // determine the target route
                    DeepLinkingScreen? deepLinkType = null;
                    // Navigation parameters hold every query pair as an object, and some cases add
                    // typed entries. Add throws if the query already had a key of the same name.
                    Dictionary<string, object> StateParameters =
                        nameValueEnumerableCollection.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value);

                    // Each case picks the route and the DeepLinkingScreen value that is saved if
                    // the link cannot be handled now.
                    switch (rqType)
                    {
                        case "referral":
                            route = "Payment_DriverReferralCode";
                            deepLinkType = DeepLinkingScreen.ReferralCodeViewing;
                            break;
                        case "promo":
                            route = "Payment_DriverPromotionsAndGifts";
                            deepLinkType = DeepLinkingScreen.PromoCode;
                            break;
                        case "get-verified":
                            route = "Identity_GetApproved";
                            deepLinkType = DeepLinkingScreen.GetVerified;
                            break;
                        case "add-national-id":
                            route = "Identity_VerifyAccount";
                            deepLinkType = DeepLinkingScreen.GetVerified;
                            break;
                        case "add-criminal-record":
                            route = "Payment_PreferredPaymentMethod";
                            deepLinkType = DeepLinkingScreen.AddSupportingDocument;
                            break;
                        case "add-driver-license":
                            route = "Identity_DrivingLicense";
                            deepLinkType = DeepLinkingScreen.AddDriverLicense;
                            break;
                        case "add-profile-picture":
                            route = "Identity_ImageAndEmail";
                            deepLinkType = DeepLinkingScreen.AddProfilePicture;
                            break;

                        // Search and car listing pass an enum that tells the target page how it
                        // was opened.
                        case "search":
                            route = "Vehicle_BrowseVehicle";
                            StateParameters.Add(
                                "BrowseVehicleListPages",
                                Dalberex.Modules.Vehicle.Enums.BrowseVehicleListPages.DeepLink
                            );
                            deepLinkType = DeepLinkingScreen.Search;
                            break;

                        case "list-car":
                            route = "Vehicle_AddVehicleInfo";
                            StateParameters.Add("AddVehicleInfoPageMode", Dalberex.Modules.Vehicle.ViewModels.AddVehicleInfoPageMode.New);
                            deepLinkType = DeepLinkingScreen.CarListing;
                            break;

                        case "view-car":
                            route = "Vehicle_BrowseVehicleDetails";
                            deepLinkType = DeepLinkingScreen.ViewCar;
                            StateParameters.Add("BrowseVehicleListPages", Dalberex.Modules.Vehicle.Enums.BrowseVehicleDetailsMode.FromBrowseMode);
                            break;

                        case "terms":
                            route = "Dalberex_TermsAndConditionsAggregate";
                            deepLinkType = DeepLinkingScreen.Terms;
                            break;

                        // The four legal-document types share one aggregate page, and the
                        // DeepLinkType parameter tells it which document to show. Plain terms adds
                        // no such parameter.
                        case "owner-supp":
                            route = "Dalberex_TermsAndConditionsAggregate";
                            StateParameters.Add("DeepLinkType", DeepLinkingScreen.OwnerSupp);
                            deepLinkType = DeepLinkingScreen.OwnerSupp;
                            break;

                        case "driver-supp":
                            route = "Dalberex_TermsAndConditionsAggregate";
                            StateParameters.Add("DeepLinkType", DeepLinkingScreen.DriverSupp);
                            deepLinkType = DeepLinkingScreen.DriverSupp;
                            break;

                        case "privacy-policy":
                            route = "Dalberex_TermsAndConditionsAggregate";
                            StateParameters.Add("DeepLinkType", DeepLinkingScreen.PrivacyPolicy);
                            deepLinkType = DeepLinkingScreen.PrivacyPolicy;
                            break;

                        case "insurance-policy":
                            route = "Dalberex_TermsAndConditionsAggregate";
                            StateParameters.Add("DeepLinkType", DeepLinkingScreen.InsurancePolicy);
                            deepLinkType = DeepLinkingScreen.InsurancePolicy;
                            break;
                    }

                    // First choice: a page of the target type is already open and can take the
                    // link itself.
                    if (!string.IsNullOrWhiteSpace(route))
                    {
                        // check if currently the user is on a page that supports deep 
                        // linking

                        IDictionary<Page, INavigation> dictionary = MainPage.GetAllINavigationInstancesDictionary();
                        // Searches the navigation tree for the first page whose exact type equals
                        // the route's mapped type. Subclasses do not match.
                        KeyValuePair<Page, INavigation>? navigationInstance =
                            dictionary.Cast<KeyValuePair<Page, INavigation>?>()
                                      .FirstOrDefault(kvp => kvp.Value.Key.GetType() == nameToPageTypeDict[route]);

                        // The page counts only if its view model implements IDeepLinkTarget.
                        // Otherwise the code falls back to navigating or saving.
                        IDeepLinkTarget deeplinkTarget = ((!navigationInstance.HasValue) ? (null) : (navigationInstance.Value.Key.BindingContext)) as IDeepLinkTarget;

                        // The open page gets the raw string pairs, not StateParameters. It runs
                        // without being awaited, and errors go to the resolved exception handler.
                        // Both flags stay false, so nothing else runs.
                        if (deeplinkTarget != null)
                        {
                            IExceptionHandler exceptionHandler = Container.Resolve<IExceptionHandler>();
                            deeplinkTarget.ApplyDeepLink(collection).Await(exceptionHandler.Handle);
                        }
                        else
                        {
                            // An anonymous session never navigates directly, so its links are
                            // always saved.
                            if (!currentSession.IsAnonymous)
                            {
                                // if not, check if user is signed in and role
                                // is matching with the request

                                bool isOwnerAndPageIsForOwner =
                                    dictionary.Any(kvp => kvp.Key is CarOwnerHomePage) && 
                                    ExternalDeepLinkTypes.RoleMappings.TryGetValue(rqType, out List<UserRole> ownerRoles) && 
                                    ownerRoles.Contains(UserRole.CarOwner);
                                
                                // Each check needs the matching home page somewhere in the tree
                                // and a RoleMappings entry for this type that lists that role.
                                // Example: search with an owner home open works only if
                                // RoleMappings has search with CarOwner.
                                bool isDriverAndPageIsForDriver =
                                    dictionary.Any(kvp => kvp.Key is DriverHomePage) && 
                                    ExternalDeepLinkTypes.RoleMappings.TryGetValue(rqType, out List<UserRole> driverRoles) && 
                                    driverRoles.Contains(UserRole.Driver);

                                // Direct navigation also needs MainPage to be a NavigationPage,
                                // because the route is pushed onto its stack below.
                                if ((isOwnerAndPageIsForOwner || isDriverAndPageIsForDriver)
                                  && MainPage is NavigationPage)
                                {
                                    // perform the navigation
                                    saveInLocalStorage = true;
                                }
                            }

                            // Every link that was neither handled by an open page nor cleared for
                            // navigation ends up here, to be stored.
                            if (!saveInLocalStorage)
                            {
                                sendNotification = true;

                                // resolve local storage manager
                                dalberexLocalStorageManager = Container.Resolve<IStorageManager>();
                            }
                        }
                    }

                    // Despite its name, this flag means navigate now. The saving happens in the
                    // else branch.
                    if (saveInLocalStorage)
                    {
                        INavigationService navigationService = Prism.Navigation.Xaml.Navigation.GetNavigationService(MainPage);

                        // The route is relative, so the target page is pushed onto the current
                        // stack with the typed StateParameters.
                        await navigationService.NavigateAsync(route, StateParameters.ToNavigationParameters());
                    }
                    else
                    {
                        // The storage manager is resolved only on this path, so it is never null
                        // when used here.
                        if (sendNotification)
                        {
                            // Saves the screen type and the raw query pairs so the link can be
                            // picked up later from local storage.
                            await dalberexLocalStorageManager.SetItemAsync("DeepLinkType", deepLinkType);
                            await dalberexLocalStorageManager.SetItemAsync("DeepLinkData", collection);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
