/*
 * View model for the car owner's profile page. OnNavigation loads the user settings into the
 * cached _user field, sets the Facebook and LinkedIn icon states, fetches the owner profile and
 * derives the picture, the confirmation icons and the ID verification status. The social link
 * commands start an OAuth login, and both providers share one completion handler;
 * isFacebookClicked tells that handler which provider it is for. The handler writes the new link
 * into _user, saves it, and then sends every linked profile to UpdateExtraInfo. The social
 * commands read _user, so they depend on OnNavigation having run first. A separate command asks
 * for confirmation and then wipes the app data and closes the app.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using System;
using Plugin.Media.Abstractions;
using Core.FE.XAM.Enums;
using Dalberex.Modules.Identity.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Common.Models.Profile;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using System.Net.Http;
using Newtonsoft.Json;
using Core.FE.XAM.Managers;
using Xamarin.Essentials;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class CarOwnerProfilePageViewModel : Core.FE.XAM.ViewModels.Prism.PageViewModel
    {
        public ImageSource ProfilePictureImage
        {
            get => _profilePictureImage;
            set => SetProperty(ref _profilePictureImage, value);
        }

        /// <summary>
        /// The string converts implicitly to an ImageSource, giving the picture a default value
        /// before any profile is loaded.
        /// </summary>
        private ImageSource _profilePictureImage = "profile.png";

        /// <summary>
        /// These services are public fields, and the whole view model instance is handed to the
        /// capture handler in CaptureOwnerProfilePictureCommand.
        /// </summary>
        public readonly ICameraService CameraService;
        public readonly IMediaHelper MediaHelper;

        public readonly IIdentityService IdentityService;
        public readonly ISessionManager SessionManager;
        internal readonly IUserSettingsManager UserSettingsManager;
        public readonly IBlobService BlobService;

        private readonly INativeService _nativeService;
        private readonly ICultureManager _cultureManager;
        private readonly IFileManager2 _fileManager2;

        public ImageSource RightImageDefault
        {
            // The ??= computes the arrow only on the first read and caches it. In a right-to-left
            // culture it picks the left arrow so it points in reading direction, and later culture
            // changes are not re-evaluated unless the setter assigns a new value.
            get => _rightImageDefault ??= _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "left_arrow.png" : "right_arrow.png";
            set => SetProperty(ref _rightImageDefault, value);
        }

        private ImageSource _rightImageDefault;

        private OwnerProfile _profile;

        public OwnerProfile Profile
        {
            get => _profile;
            set => SetProperty(ref _profile, value);
        }

        private OwnerRequest _request;

        public OwnerRequest Request
        {
            get => _request;
            set => SetProperty(ref _request, value);
        }

        private string _username;

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        private string _status;

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private string _phoneStatus;

        public string PhoneStatus
        {
            get => _phoneStatus;
            set => SetProperty(ref _phoneStatus, value);
        }

        private string _emailStatus;

        public string EmailStatus
        {
            get => _emailStatus;
            set => SetProperty(ref _emailStatus, value);
        }

        public string _image;

        public string Image
        {
            get => _image;
            set { SetProperty(ref _image, value); }
        }

        public MediaFile ProfilePictureStream;

        private bool _imageDefault;

        private ImageSource _ownerImage;

        public ImageSource OwnerImage
        {
            get => _ownerImage;
            set { SetProperty(ref _ownerImage, value); }
        }

        public bool ImageDefault
        {
            get => _imageDefault;
            set => SetProperty(ref _imageDefault, value);
        }

        /// <summary>
        /// Cached settings assigned in OnNavigation. The social commands and the auth handler all
        /// read and mutate this same instance before saving it.
        /// </summary>
        private UserSettings _user;

        /// <summary>
        /// Every read of an expression-bodied command property builds a new command object; the
        /// same holds for the other command properties here.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// The loading indicator covers the whole navigation.
        /// ChangePasswordPageMode.FromAccountSetting is passed as the "ChangePasswordPageMode"
        /// parameter.
        /// </summary>
        public DelegateCommand openResetPassword => new DelegateCommand(async () =>
        {
            ShowLoading();
            await NavigationService.NavigateAsync("Identity_ChangePassword",
           ("ChangePasswordPageMode", ChangePasswordPageMode.FromAccountSetting));
            HideLoading();
        });
        public DelegateCommand openChangeName => new NavigationCommandHandler(NavigationService).OpenPage("Identity_ImageAndEmail");
        public DelegateCommand openNationalId => new DelegateCommand(async () =>
        {
            ShowLoading();
            await NavigationService.NavigateAsync("Identity_VerifyAccount");
            HideLoading();
        });




        public CarOwnerProfilePageViewModel(
            IIdentityService identityService,
            ICameraService cameraService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IBlobService blobService,
            ISessionManager sessionManager,
            IUserSettingsManager userSettingsManager,
            INativeService nativeService,IMediaHelper mediaHelper,
            ICultureManager cultureManager,IFileManager2 fileManager2)
            : base(navigationService, pageDialogService)
        {
            IdentityService = identityService;
            SessionManager = sessionManager;
            UserSettingsManager = userSettingsManager;
            CameraService = cameraService;
            MediaHelper = mediaHelper;
            _cultureManager = cultureManager;
            _fileManager2 = fileManager2;
            BlobService = blobService;
            _nativeService = nativeService;
            // An empty profile gives bindings a non-null object until OnNavigation replaces it
            // with the fetched one.
            Profile = new OwnerProfile();
        }



        public DelegateCommand FacebookAddEditCommand => new DelegateCommand(async () =>
        {
            // Linking happens only while no Facebook URL is stored. RemoveFacebookCommand clears
            // the URL so the command works again.
            if (!string.IsNullOrEmpty(_user.FacebookUserUrl))
                return;

            // This flag routes the shared completion handler into its Facebook branch;
            // LinkedInAddEditCommand resets it to false.
            isFacebookClicked = true;

            // Uses the implicit-grant constructor (client id, scope "email,user_link", authorize
            // URL, redirect URL), so the access token comes straight back from the authorize step.
            _auth = new OAuth2Authenticator("YOUR_FACEBOOK_APP_ID", "email,user_link", new Uri("https://www.facebook.com/v13.0/dialog/oauth/"), new Uri("https://www.facebook.com/connect/login_success.html"));
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(_auth);
            _auth.Completed += OnAuthenticationCompletedNew;
            _auth.ShowErrors = false;
            _auth.AllowCancel = true;
            // Errors are hidden and turned into a cancellation. Cancelling completes the
            // authenticator as not authenticated, so OnAuthenticationCompletedNew does no work.
            _auth.Error += (sender, eventArgs) =>
            {
                OAuth2Authenticator authenticator = (OAuth2Authenticator)sender;
                authenticator.ShowErrors = false;
                authenticator.AllowCancel = true;
                authenticator.OnCancelled();
            };
        });

        /// <summary>
        /// The access token is read from the account properties. isFacebookClicked picks the
        /// provider branch, and then the social profile list is rebuilt and sent for both
        /// providers.
        /// </summary>
        private async void OnAuthenticationCompletedNew(object sender, AuthenticatorCompletedEventArgs e)
        {


            if (e.IsAuthenticated)
            {

                var token = e.Account.Properties["access_token"];

                if (isFacebookClicked)
                {
                    var FacebookProfile = await IdentityService.GetFacebookProfileAsync(token);
                    await UserSettingsManager.GetSettings();
                    // Changes are written to the cached _user, not to the freshly fetched settings,
                    // so _user stays the source for both saving and the rebuild below.
                    _user.FacebookUserId = FacebookProfile.Id;
                    _user.FacebookUserUrl = FacebookProfile.Link;
                    await UserSettingsManager.UpdateProfile(_user);

                    // Blue icon plus a visible remove button mark the account as linked;
                    // OnNavigation uses the same pairing.
                    ImageFacebook = "facebook_blue.png";
                    IsFacebookCrossVisble = true;
                }
                else
                {

                    // The LinkedIn profile is fetched with the token as a bearer header. A
                    // non-success status skips storing anything, but the rebuild below still runs.
                    var uri = new Uri(ProfileLookupHost.Resolve("https://api.linkedin.com") + "/v2/me");
                    var httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    HttpResponseMessage response;
                    response = await httpClient.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {

                        string content;
                        content = await response.Content.ReadAsStringAsync();

                        var linkedInProfile = JsonConvert.DeserializeObject<LinkedInProfile>(content);
                        // The link is stored only when the profile has a vanity name, because the
                        // profile URL is built by appending that name to the fixed prefix.
                        if (!string.IsNullOrEmpty(linkedInProfile.VanityName))
                        {
                            await UserSettingsManager.GetSettings();
                            _user.LinkedInUserId = linkedInProfile.Id;
                            _user.LinkedInUserUrl = "https://www.linkedin.com/in/" + linkedInProfile.VanityName;
                            await UserSettingsManager.UpdateProfile(_user);
                            ImageLinkedIn = "linkedin_blue.png";
                            IsLinkedInCrossVisble = true;
                        }
                    }
                }
                // The model is rebuilt from _user, so it lists every platform whose id is set, not
                // just the one linked now. For example, linking LinkedIn while Facebook is already
                // linked sends two entries.
                var socialInfoModel = new UpdateExtraInfoModel();
                if (!string.IsNullOrEmpty(_user.FacebookUserId))
                {
                    socialInfoModel.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                    {
                        PlatformUserId  = _user.FacebookUserId,
                        PlatformUserUrl = _user.FacebookUserUrl,
                        Platform = (int)SocialMediaPlatformType.Facebook
                    });
                }
                if (!string.IsNullOrEmpty(_user.LinkedInUserId))
                {
                    socialInfoModel.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                    {
                        PlatformUserId  = _user.LinkedInUserId,
                        PlatformUserUrl = _user.LinkedInUserUrl,
                        Platform = (int)SocialMediaPlatformType.LinkedIn
                    });
                }
                // The loading indicator covers only the extra-info upload, not the OAuth or
                // profile calls above.
                ShowLoading();
                await IdentityService.UpdateExtraInfo(socialInfoModel);
                HideLoading();
            }
        }
        OAuth2Authenticator _auth;
        string _imageFacebook;

        public string ImageFacebook
        {
            get {
                return _imageFacebook;
            }
            set {
                SetProperty(ref _imageFacebook, value);
            }
        }
        bool _isFacebookCrossVisble;

        public bool IsFacebookCrossVisble
        {
            get {
                return _isFacebookCrossVisble;
            }
            set {
                SetProperty(ref _isFacebookCrossVisble, value);
            }
        }
        bool isFacebookClicked = false;
        string _imageLinkedIn;

        public string ImageLinkedIn
        {
            get {
                return _imageLinkedIn;
            }
            set {
                SetProperty(ref _imageLinkedIn, value);
            }
        }
        bool _isLinkedInCrossVisble;

        public bool IsLinkedInCrossVisble
        {
            get {
                return _isLinkedInCrossVisble;
            }
            set {
                SetProperty(ref _isLinkedInCrossVisble, value);
            }
        }

        /// <summary>
        /// The id and URL are set to empty strings, which OnNavigation and the rebuild in the auth
        /// handler both treat as "not linked" through IsNullOrEmpty.
        /// </summary>
        public DelegateCommand RemoveFacebookCommand => new DelegateCommand(async () =>
        {
            var user = await UserSettingsManager.GetSettings();
            _user.FacebookUserId = string.Empty;
            _user.FacebookUserUrl = string.Empty;
            await UserSettingsManager.UpdateProfile(_user);
            ImageFacebook = "facebook_gray.png";
            IsFacebookCrossVisble = false;
        });

        public DelegateCommand LinkedInAddEditCommand => new DelegateCommand(async () =>
        {
            // Linking happens only while no LinkedIn URL is stored, mirroring the Facebook guard.
            if (!string.IsNullOrEmpty(_user.LinkedInUserUrl))
                return;

            isFacebookClicked = false;
            // Uses the authorization-code constructor (client id, secret, scope, authorize URL,
            // redirect URL, token URL), so Xamarin.Auth exchanges the returned code for the access
            // token.
            _auth = new OAuth2Authenticator(
                "YOUR_LINKEDIN_CLIENT_ID",
                "YOUR_LINKEDIN_CLIENT_SECRET",
                "r_liteprofile",
                new Uri("https://www.linkedin.com/oauth/v2/authorization"),
                new Uri("https://www.rental-app.example"),
                new Uri("https://www.linkedin.com/oauth/v2/accessToken"));
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(_auth);
            _auth.Completed += OnAuthenticationCompletedNew;
            // Unlike the Facebook flow, ShowErrors and AllowCancel are not set before login. Only
            // ShowErrors is turned off here, just before cancelling.
            _auth.Error += (sender, eventArgs) =>
            {
                OAuth2Authenticator authenticator = (OAuth2Authenticator)sender;
                authenticator.ShowErrors = false;
                authenticator.OnCancelled();
            };
        });

        public DelegateCommand RemoveLinkedCommand => new DelegateCommand(async () =>
        {
            var user = await UserSettingsManager.GetSettings();
            _user.LinkedInUserId = string.Empty;
            _user.LinkedInUserUrl = string.Empty;
            await UserSettingsManager.UpdateProfile(_user);

            ImageLinkedIn = "linkedin_gray.png";
            IsLinkedInCrossVisble = false;
        });

        public DelegateCommand ClearCacheAndDataCommand => new DelegateCommand(async () =>
        {

            void clearAppData()
            {
                _fileManager2.ClearApplicationDataAndCache();
                HideLoading();
            }

            // The popup is closed first, then the data is cleared; clearAppData hides the loading
            // indicator itself. The alert is awaited before CloseApp, so it appears before the app
            // exits.
            Command primaryButtonCommand = new Command(async () =>
            {
                await NavigationService.GoBackAsync();
                ShowLoading();
                clearAppData();
                await PageDialogService.DisplayAlertAsync(null, Resources.AppResource.ApplicationDataDeletedText, Core.FE.XAM.Resources.AppResource.ok);
                _nativeService.CloseApp();

            });

            // Pops the confirmation popup and changes nothing else.
            Command secondaryButtonCommand = new Command(async () => await NavigationService.GoBackAsync());

            // Each option label pairs with the command of the same index: "FirstOption" (cancel)
            // runs the secondary command, and "SecondOption" (ok) runs the destructive primary
            // command.
            await NavigationService.NavigateAsync("ConfirmationPopup", (
                "Title", Resources.AppResource.DeleteApplicationDataText),
                ("Body", Resources.AppResource.confirmDeletingApplicationDataText),
                ("FirstOption", Resources.AppResource.cancel),
                ("SecondOption", Resources.AppResource.ok),
                ("FirstCommand", secondaryButtonCommand),
                ("SecondCommand", primaryButtonCommand)
                          );
        });
        private void CheckIdStatus()
        {
            // Without a national id record, Status and Image keep whatever values they already
            // had.
            if (Profile.NationalId == null)
                return;

            // The stored integer is cast to the enum; a value matching no case below leaves Status
            // and Image unchanged.
            var status = (VerificationStatus)Profile.NationalId.VerificationStatus;

            switch (status)
            {
                case VerificationStatus.NotSubmitted:
                    Status = Resources.AppResource.add;
                    // Recomputes the culture check on each call, unlike RightImageDefault, which
                    // caches its first result.
                    Image = _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "left_arrow.png" : "right_arrow.png";
                    break;
                case VerificationStatus.Submitted:
                    Status = Common.Resources.AppResource.pending;
                    Image = "pending.png";
                    break;
                case VerificationStatus.Verified:
                    Status = Resources.AppResource.verify;
                    Image = "verified.png";
                    break;
                case VerificationStatus.Rejected:
                    Status = Common.Resources.AppResource.rejected;
                    Image = "profile_rejected.png";
                    break;
                case VerificationStatus.Expired:
                    Status = Common.Resources.AppResource.expired;
                    Image = "profile_rejected.png";
                    break;
                // A resubmitted id shows the same pending text and icon as a first submission.
                case VerificationStatus.Resubmitted:
                    Status = Common.Resources.AppResource.pending;
                    Image = "pending.png";
                    break;
            }
        }

        /// <summary>
        /// The handler receives this view model and builds the command through Subscribe; a new
        /// handler is created on each read.
        /// </summary>
        public DelegateCommand CaptureOwnerProfilePictureCommand =>
            new Commands.CaptureOwnerProfilePictureCommandHandler(this).Subscribe();

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // The loading indicator stays up from the settings fetch through CheckIdStatus.
            ShowLoading();
            UserSettings user;
            var userSettings = await UserSettingsManager.GetSettings();
            user = userSettings;
            // _user must be set before the social commands run, because they read it without
            // fetching settings first.
            _user = user;
            if (string.IsNullOrEmpty(_user.FacebookUserId))
            {
                ImageFacebook = "facebook_gray.png";
                IsFacebookCrossVisble = false;
            }
            else
            {
                ImageFacebook = "facebook_blue.png";
                IsFacebookCrossVisble = true;
            }

            if (string.IsNullOrEmpty(_user.LinkedInUserId))
            {
                ImageLinkedIn = "linkedin_gray.png";
                IsLinkedInCrossVisble = false;
            }
            else
            {
                ImageLinkedIn = "linkedin_blue.png";
                IsLinkedInCrossVisble = true;
            }

            // The profile is requested with the UserId from the freshly loaded settings.
            var response = await IdentityService.GetOwnerProfile(user.UserId);
            Profile = response.Data;

            // A null ImageCode means no uploaded picture, so the bundled default is shown and
            // ImageDefault is raised.
            if (response.Data.Image.ImageCode != null)
            {
                // Loads the blob image at MediumSquare size through the image manager's URI
                // builder.
                OwnerImage = ImageSource.FromUri(ImageManager.GetBlobImageUri(Profile.Image.ImageCode, ImageSize.MediumSquare));
            }
            else
            {
                OwnerImage = "profile.png";
                ImageDefault = true;
            }
            // First and last name are joined with two spaces.
            Username = Profile.FirstName + "  " + Profile.LastName;

            // Each confirmation flag picks the verified icon when true and the rejected icon when
            // false.
            PhoneStatus = Profile.IsPhoneNumberConfirmed ? "verified.png" : "profile_rejected.png";
            EmailStatus = Profile.IsEmailConfirmed ? "verified.png" : "profile_rejected.png";



            CheckIdStatus();

            HideLoading();
        }
        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            // Forwards to OnNavigation with NavigationMode.New. OnNavigation ignores both its
            // parameters and its mode, so this does the same full reload.
            await OnNavigation(parameters, NavigationMode.New);
        }
    }
}
