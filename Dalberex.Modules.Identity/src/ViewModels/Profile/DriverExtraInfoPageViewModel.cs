/*
 * Backs the driver's optional extra-info page: profession, marital status and linked Facebook and
 * LinkedIn profiles. InitializeAsync loads UserSettings and an optional UserDocumentStatusTracker,
 * and the reactive pipelines built in the constructor turn those into the page's status texts and
 * flags. Profession and marital edits happen on other pages reached by navigation, and settings
 * are reloaded when the user comes back. Social sign-ins only fill the temporary id and url
 * properties. SaveExtraInfoCommand sends everything to the identity service, writes the
 * temporaries into UserSettings and then leaves the page, one step back or, inside the
 * verification process, several levels up.
 */
#nullable enable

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
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class DriverExtraInfoPageViewModel : ReactivePageViewModel
    {
        #region Services

        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IIdentityService _identityService;

        #endregion

        #region Fields

        /// <summary>
        /// Picks which provider AuthChanged queries with the token it receives. Each social command
        /// sets it before starting sign-in. It starts as true, so a token that arrives without
        /// either command having run is treated as Facebook.
        /// </summary>
        private bool _isFacebookClicked;
        private OAuth2Authenticator? _auth;

        #endregion

        #region Properties

        [Reactive] public UserSettings UserSettings { get; set; } = null!;
        [Reactive] public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; } = null!;

        /// <summary>
        /// These flags and temporary values hold a freshly linked profile until save.
        /// CreateRequestForSaveInfo prefers them over the stored UserSettings values while the flag
        /// is set.
        /// </summary>
        [Reactive] public bool IsFacebookChanged { get; set; }
        [Reactive] public string TempFacebookUserId { get; set; } = null!;
        [Reactive] public string TempFacebookUserUrl { get; set; } = null!;

        [Reactive] public bool IsLinkedInChanged { get; set; }
        [Reactive] public string TempLinkedInUserId { get; set; } = null!;
        [Reactive] public string TempLinkedInUserUrl { get; set; } = null!;

        /// <summary>
        /// True only when a status tracker was passed in and it carries a UserVerificationStatus.
        /// This is what makes skip and save climb back through the process instead of going back
        /// one page.
        /// </summary>
        [ObservableAsProperty] public bool IsPartOfProcess { get; } = false;
        [ObservableAsProperty] public bool IsProfessionStatusImageVisible { get; } = false;

        [ObservableAsProperty] public string ProfessionStatusText { get; } = null!;
        [ObservableAsProperty] public string ProfessionAddOrEditText { get; } = null!;

        [ObservableAsProperty] public string MaritalStatusText { get; } = null!;
        [ObservableAsProperty] public string MaritalAddOrEditText { get; } = null!;

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> SkipCommand { get; set; } = null!;
        public ReactiveCommand<Unit, Unit> SaveExtraInfoCommand { get; set; } = null!;

        public ReactiveCommand<Unit, Unit> ProfessionAddEditCommand { get; set; } = null!;
        public ReactiveCommand<Unit, Unit> MaritalAddEditCommand { get; set; } = null!;

        public ReactiveCommand<Unit, Unit> FacebookAddEditCommand { get; set; } = null!;
        public ReactiveCommand<Unit, Unit> LinkedInAddEditCommand { get; set; } = null!;

        #endregion

        #region Constructor

        public DriverExtraInfoPageViewModel(
            IIdentityService identityService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            INavigationService navigationService) : base(navigationService, cultureManager)
        {
            _isFacebookClicked = true;
            _identityService = identityService;

            _userSettingsManager = userSettingsManager;

            #region process

            // Watches both the tracker and its nested status, so the flag also changes if only the
            // status object is replaced later.
            var whenCanIfThisIsPartOfProcessObs = this
                .WhenAnyValue(vm => vm.UserDocumentStatusTracker, vm => vm.UserDocumentStatusTracker.UserVerificationStatus,
                    (userDocumentStatusTracker, userVerificationStatus) =>
                        userDocumentStatusTracker != null && userVerificationStatus != null);

            whenCanIfThisIsPartOfProcessObs
                .ToPropertyEx(this, vm => vm.IsPartOfProcess)
                .DisposeWith(Disposal);

            var whenCanUpdateUserSettingsObs = this
                .WhenAnyValue(vm => vm.UserSettings);

            // Every profession branch that has a value shows the image. NotMentioned, a null
            // status and a null UserSettings all hide it, because the null-conditional access
            // makes the switch input null and the discard arm catches it.
            whenCanUpdateUserSettingsObs
                .Select(userSettings => userSettings?.ProfessionStatus switch
                {
                    ProfessionStatusType.Student => true,
                    ProfessionStatusType.Employed => true,
                    ProfessionStatusType.UnEmployed => true,
                    ProfessionStatusType.NotMentioned => false,
                    _ => false
                })
                .ToPropertyEx(this, vm => vm.IsProfessionStatusImageVisible)
                .DisposeWith(Disposal);

            // An employed user is shown as "JobTitle@Company". For example, title "Clerk" and
            // company "Store" display as "Clerk@Store". The initial value passed to ToPropertyEx
            // covers the time before UserSettings is loaded.
            whenCanUpdateUserSettingsObs
                .Select(userSettings => userSettings?.ProfessionStatus switch
                {
                    ProfessionStatusType.Student => AppResource.student,
                    ProfessionStatusType.Employed => $"{userSettings.EmploymentJobTitle}@{userSettings.EmploymentCompany}",
                    ProfessionStatusType.UnEmployed => AppResource.unemployed,
                    ProfessionStatusType.NotMentioned => AppResource.professionDefaultvalue,
                    _ => AppResource.professionDefaultvalue
                })
                .ToPropertyEx(this, vm => vm.ProfessionStatusText, AppResource.professionDefaultvalue)
                .DisposeWith(Disposal);

            // The button reads "change" once any concrete profession is set and "add" otherwise,
            // matching the image visibility above.
            whenCanUpdateUserSettingsObs
                .Select(userSettings => userSettings?.ProfessionStatus switch
                {
                    ProfessionStatusType.Student => AppResource.change,
                    ProfessionStatusType.Employed => AppResource.change,
                    ProfessionStatusType.UnEmployed => AppResource.change,
                    ProfessionStatusType.NotMentioned => AppResource.addText,
                    _ => AppResource.addText
                })
                .ToPropertyEx(this, vm => vm.ProfessionAddOrEditText, AppResource.addText)
                .DisposeWith(Disposal);

            // Marital text and button label follow the same pattern: NotMentioned, null or unknown
            // values fall back to the default text and the "add" label.
            whenCanUpdateUserSettingsObs
                .Select(userSettings => userSettings?.MaritalStatus switch
                {
                    MaritalStatusType.NotMentioned => AppResource.maritalDefaultvalue,
                    MaritalStatusType.Single => AppResource.single,
                    MaritalStatusType.MarriedNoKids => AppResource.marriedWithNoKids,
                    MaritalStatusType.MarriedWithKids => AppResource.marriedWithKids,
                    _ => AppResource.maritalDefaultvalue
                })
                .ToPropertyEx(this, vm => vm.MaritalStatusText, AppResource.maritalDefaultvalue)
                .DisposeWith(Disposal);

            whenCanUpdateUserSettingsObs
                .Select(userSettings => userSettings?.MaritalStatus switch
                {
                    MaritalStatusType.NotMentioned => AppResource.addText,
                    MaritalStatusType.Single => AppResource.change,
                    MaritalStatusType.MarriedNoKids => AppResource.change,
                    MaritalStatusType.MarriedWithKids => AppResource.change,
                    _ => AppResource.addText
                })
                .ToPropertyEx(this, vm => vm.MaritalAddOrEditText, AppResource.addText)
                .DisposeWith(Disposal);

            #endregion

            #region Global Exceptions...

            // Every command below is given this same Exceptions stream, and this subscription
            // hands its errors to the injected exception handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            #endregion

            #region Commands...

            // All six commands share NoCommandsIsExecuting as their can-execute gate. Their
            // IsExecuting streams are registered together further down.
            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand, NoCommandsIsExecuting, Exceptions);
            SaveExtraInfoCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSaveExtraInfoCommand, NoCommandsIsExecuting, Exceptions);

            ProfessionAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteProfessionAddEditCommand, NoCommandsIsExecuting, Exceptions);
            MaritalAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteMaritalAddEditCommand, NoCommandsIsExecuting, Exceptions);

            FacebookAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteFacebookAddEditCommand, NoCommandsIsExecuting, Exceptions);
            LinkedInAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteLinkedInAddEditCommand, NoCommandsIsExecuting, Exceptions);

            #endregion

            #region Busy indicator...

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            #endregion

            #region Non parallel commands

            RegisterNonParallelCommands
            (
                SkipCommand.IsExecuting,
                SaveExtraInfoCommand.IsExecuting,

                ProfessionAddEditCommand.IsExecuting,
                MaritalAddEditCommand.IsExecuting,

                FacebookAddEditCommand.IsExecuting,
                LinkedInAddEditCommand.IsExecuting
            );

            #endregion
        }

        #endregion

        #region Command handlers

        private async Task ExecuteSkipCommand()
        {
            // Outside the verification process, skipping just pops this page.
            if (!IsPartOfProcess)
            {
                await NavigationService.GoBackAsync();
            }
            else
            {
                // Marks the extra-documents step as skipped on the shared tracker before
                // navigating, so the caller's tracker already reflects it.
                UserDocumentStatusTracker.ExtraDocumentsActionStatus = ActionStatus.Skipped;
                var strings = "../";
                // The path starts with one "../" and gains one more per step. With
                // TotalNumberOfSteps 3 and extra documents not required, numberOfSteps is 4,
                // giving five "../" segments. When they are required, the loop adds one fewer.
                var numberOfSteps = !UserDocumentStatusTracker.UserVerificationStatus.IsExtraDocumentsActionRequired
                    ? UserDocumentStatusTracker.TotalNumberOfSteps + 1
                    : UserDocumentStatusTracker.TotalNumberOfSteps;

                for (var step = 0; step < numberOfSteps; step++)
                {
                    strings += "../";
                }

                await NavigationService.NavigateAsync(strings);
            }
        }

        private async Task ExecuteSaveExtraInfoCommand()
        {
            // The request is built before the temporary values are cleared below, because
            // CreateRequestForSaveInfo reads them through the changed flags.
            await _identityService.UpdateExtraInfo(CreateRequestForSaveInfo());
            if (IsFacebookChanged)
            {
                // Copies the linked profile into the local settings only after the server call
                // returned without throwing, so a failed save keeps the temporaries and flags for
                // a retry.
                UserSettings.FacebookUserId = TempFacebookUserId;
                UserSettings.FacebookUserUrl = TempFacebookUserUrl;
            }

            if (IsLinkedInChanged)
            {
                UserSettings.LinkedInUserId = TempLinkedInUserId;
                UserSettings.LinkedInUserUrl = TempLinkedInUserUrl;
            }

            // Stores the merged settings locally before resetting the temporaries. The reload
            // afterwards replaces UserSettings, which re-runs all the text pipelines.
            await _userSettingsManager.UpdateProfile(UserSettings);

            TempFacebookUserId = null!;
            TempFacebookUserUrl = null!;
            IsFacebookChanged = false;
            TempLinkedInUserId = null!;
            TempLinkedInUserUrl = null!;
            IsLinkedInChanged = false;

            UserSettings = await _userSettingsManager.GetSettings();

            // Leaves the page exactly as skipping does, except that the tracker records Completed
            // instead of Skipped.
            if (!IsPartOfProcess)
            {
                await NavigationService.GoBackAsync();
            }
            else
            {
                UserDocumentStatusTracker.ExtraDocumentsActionStatus = ActionStatus.Completed;
                var strings = "../";
                var numberOfSteps = !UserDocumentStatusTracker.UserVerificationStatus.IsExtraDocumentsActionRequired
                    ? UserDocumentStatusTracker.TotalNumberOfSteps + 1
                    : UserDocumentStatusTracker.TotalNumberOfSteps;

                for (var step = 0; step < numberOfSteps; step++)
                {
                    strings += "../";
                }

                await NavigationService.NavigateAsync(strings);
            }
        }

        private async Task ExecuteProfessionAddEditCommand()
        {
            // Profession is edited on its own page. OnNavigatedTo reloads UserSettings when the
            // user comes back.
            await NavigationService.NavigateAsync("Identity_Profession");
        }

        private async Task ExecuteMaritalAddEditCommand()
        {
            await NavigationService.NavigateAsync("Identity_Marital");
        }

        private async Task ExecuteFacebookAddEditCommand()
        {
            // The browser sign-in is started on the main thread. _isFacebookClicked is set inside
            // the delegate, before authentication, so AuthChanged fetches the Facebook profile.
            await MainThread.InvokeOnMainThreadAsync(
                async () =>
                {
                    _isFacebookClicked = true;

                    var authOption = new WebAuthenticatorOptions
                    {
                        Url = new Uri("https://www.facebook.com/v13.0/dialog/oauth/?client_id=<FACEBOOK_APP_ID>&redirect_uri=https://www.facebook.com/connect/login_success.html" +
                                      "&response_type=token&scope=email,user_link"),
                        CallbackUrl = new Uri("xamarinessentials://"),
                        PrefersEphemeralWebBrowserSession = false
                    };

                    try
                    {
                        // A cancelled sign-in is caught and ignored, leaving the temporary values
                        // and the changed flag as they were.
                        var result = await WebAuthenticator.AuthenticateAsync(authOption);
                        await AuthChanged(result.AccessToken);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            );
        }

        private async Task ExecuteLinkedInAddEditCommand()
        {
            await MainThread.InvokeOnMainThreadAsync(
                async () =>
                {
                    // Clearing the flag routes the returned token to the LinkedIn profile lookup
                    // in AuthChanged.
                    _isFacebookClicked = false;

                    var authOption = new WebAuthenticatorOptions
                    {
                        Url = new Uri("https://www.linkedin.com/oauth/v2/authorization?client_id=<LINKEDIN_CLIENT_ID>&redirect_uri=https://www.rideapp.example" +
                                      "&response_type=token&scope=r_liteprofile"),
                        CallbackUrl = new Uri("xamarinessentials://"),
                        PrefersEphemeralWebBrowserSession = false
                    };

                    try
                    {
                        var result = await WebAuthenticator.AuthenticateAsync(authOption);
                        await AuthChanged(result.AccessToken);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            );
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Null statuses are sent as NotMentioned, cast to their integer values.
        /// </summary>
        private UpdateExtraInfoModel CreateRequestForSaveInfo()
        {
            var request = new UpdateExtraInfoModel
            {
                MaritalStatus = (int) (UserSettings.MaritalStatus ?? MaritalStatusType.NotMentioned),
                ProfessionStatus = (int) (UserSettings.ProfessionStatus ?? ProfessionStatusType.NotMentioned),

                StudentInstitute = UserSettings.StudentInstitute,
                ProofOfStudyDocument = UserSettings.ProofOfStudyDocument,

                EmploymentJobTitle = UserSettings.EmploymentJobTitle,
                EmploymentCompany = UserSettings.EmploymentCompany,
                EmploymentHrLetter = UserSettings.EmploymentHrLetter,
            };

            // A social profile changed in this session wins over the stored one. For example, with
            // IsFacebookChanged false, the stored FacebookUserId is sent unchanged.
            var fbUserId = IsFacebookChanged ? TempFacebookUserId : UserSettings.FacebookUserId;
            var fbUserUrl = IsFacebookChanged ? TempFacebookUserUrl : UserSettings.FacebookUserUrl;
            var linkedInUserId = IsLinkedInChanged ? TempLinkedInUserId : UserSettings.LinkedInUserId;
            var linkedInUserUrl = IsLinkedInChanged ? TempLinkedInUserUrl : UserSettings.LinkedInUserUrl;

            // A profile is added only when its id has content, so a blank or whitespace id leaves
            // that platform out of SocialProfiles entirely. The Facebook entry carries Platform 0
            // and the LinkedIn entry Platform 1.
            if (!string.IsNullOrWhiteSpace(fbUserId))
            {
                request.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = fbUserId,
                    PlatformUserUrl = fbUserUrl,
                    Platform = 0
                });
            }

            if (!string.IsNullOrWhiteSpace(linkedInUserId))
            {
                request.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = linkedInUserId,
                    PlatformUserUrl = linkedInUserUrl,
                    Platform = 1
                });
            }

            return request;
        }

        /// <summary>
        /// Handles a completion event from Xamarin.Auth. Failed sign-ins are dropped, and otherwise
        /// the "access_token" account property is passed on to AuthChanged.
        /// </summary>
        private async void OnAuthenticationCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            if (!e.IsAuthenticated) return;

            var accessToken = e.Account.Properties["access_token"];

            await AuthChanged(accessToken);
        }

        /// <summary>
        /// Turns an access token into temporary profile data for whichever provider
        /// _isFacebookClicked selects. A null profile from the identity service changes nothing, so
        /// the changed flag stays as it was.
        /// </summary>
        private async Task AuthChanged(string accessToken)
        {
            if (_isFacebookClicked)
            {
                var facebookProfile = await _identityService.GetFacebookProfileAsync(accessToken);

                if (facebookProfile != null)
                {
                    TempFacebookUserId = facebookProfile.Id;
                    TempFacebookUserUrl = facebookProfile.Link;
                    IsFacebookChanged = true;
                }
            }
            else
            {
                var linkedInProfile = await _identityService.GetLinkedInProfileAsync(accessToken);

                if (linkedInProfile != null)
                {
                    TempLinkedInUserId = linkedInProfile.Id;
                    TempLinkedInUserUrl = "https://www.linkedin.com/in/" + linkedInProfile.VanityName;
                    IsLinkedInChanged = true;
                }
            }
        }

        #endregion
        #region INavigationAware

        public override async Task InitializeAsync(INavigationParameters? parameters)
        {
            // A tracker is passed only when this page runs inside the verification process.
            // Receiving one marks the extra-documents step as Current.
            if (parameters!.TryGetValue<UserDocumentStatusTracker>(nameof(UserDocumentStatusTracker), out var userDocumentStatusTracker))
            {
                UserDocumentStatusTracker = userDocumentStatusTracker;
                UserDocumentStatusTracker.ExtraDocumentsActionStatus = ActionStatus.Current;
            }

            // Settings are loaded after the tracker is set, so both IsPartOfProcess and the text
            // properties are ready once initialization finishes.
            UserSettings = await _userSettingsManager.GetSettings();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only back navigation reloads settings, which picks up changes made on the profession
            // or marital pages. Forward arrivals rely on InitializeAsync.
            if (parameters.GetNavigationMode() != NavigationMode.Back) return;

            UserSettings = await _userSettingsManager.GetSettings();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Only back navigation out of this page while it runs inside the process resets the
            // tracker's identification document status to None.
            if (parameters.GetNavigationMode() != NavigationMode.Back || !IsPartOfProcess) return;

            UserDocumentStatusTracker.IdentificationDocumentActionStatus = ActionStatus.None;
        }

        #endregion
    }
}
