/*
 * Backs the driver profile page. It loads local user settings and the server-side driver profile,
 * turns them into display text, an image and button states through reactive pipelines, and runs
 * commands for changing the profile photo, linking or removing Facebook and LinkedIn, editing
 * profession and marital status, clearing app data and opening related pages. UserSettings and
 * DriverProfile are the two shared sources: every derived property and both social can-execute
 * streams recompute only when one of them is reassigned, so handlers refresh the screen by
 * replacing these properties rather than changing their members. Social linking first fills the
 * Temp fields and sets the IsChanged flags; SubmitChangesCommand then sends them, copies them into
 * settings and resets them. All commands take NoCommandsIsExecuting as their gate and are passed
 * to RegisterNonParallelCommands.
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
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Auth;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class DriverProfilePageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly INativeService _nativeService;
        private readonly IFileManager2 _fileManager2;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IMediaHelper _mediaHelper;
        private readonly IBlobService _blobService;
        private readonly IIdentityService _identityService;
        private readonly IExceptionHandler _exceptionHandler;

        /// <summary>
        /// Set to true by the Facebook add command and to false by the LinkedIn one before the
        /// browser sign-in starts. AuthChanged reads it to decide which provider's profile to fetch
        /// with the returned token, so it must be set before AuthChanged runs.
        /// </summary>
        private bool _isFacebookClicked;

        private OAuth2Authenticator _auth;

        #region Property

        /// <summary>
        /// Local settings for the signed-in user. The derived properties watch only this reference,
        /// so a change made to its members in place shows on screen only after the property is
        /// assigned a new instance (for example, the result of GetSettings).
        /// </summary>
        [Reactive]
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Profile data returned by the identity service. When it is not null, it takes precedence
        /// over UserSettings for the photo and for deciding whether the social add buttons are
        /// enabled.
        /// </summary>
        [Reactive]
        public DriverProfile DriverProfile { get; set; }

        #region Facebook-LinkedIn

        /// <summary>
        /// When true, CreateRequestForSaveInfo and the submit handler use TempFacebookUserId and
        /// TempFacebookUserUrl instead of the stored values, even when both are null, which is how
        /// a removal is expressed.
        /// </summary>
        [Reactive]
        public bool IsFacebookChanged { get; set; }

        /// <summary>
        /// Facebook id returned by the provider's profile lookup, held here until
        /// SubmitChangesCommand saves it to settings or a removal sets it to null.
        /// </summary>
        [Reactive]
        public string TempFacebookUserId { get; set; }

        [Reactive]
        public string TempFacebookUserUrl { get; set; }

        /// <summary>
        /// Same role as IsFacebookChanged, applied to the LinkedIn temp values.
        /// </summary>
        [Reactive]
        public bool IsLinkedInChanged { get; set; }

        /// <summary>
        /// LinkedIn id from the provider's profile lookup, held until submit. The matching URL
        /// field is built from the profile's vanity name rather than taken as returned.
        /// </summary>
        [Reactive]
        public string TempLinkedInUserId { get; set; }

        [Reactive]
        public string TempLinkedInUserUrl { get; set; }

        #endregion

        #endregion

        #region Observable Property

        /// <summary>
        /// Comes from the driver profile's Image when the profile is loaded, otherwise from the
        /// settings' ImageUrl, otherwise null.
        /// </summary>
        [ObservableAsProperty] public ImageSource DriverImage { get; }

        /// <summary>
        /// True for Student, Employed and UnEmployed. False for NotMentioned, for any other value
        /// and while settings are null.
        /// </summary>
        [ObservableAsProperty] public bool IsProfessionStatusImageVisible { get; }

        [ObservableAsProperty] public string ProfessionStatusText { get; }

        [ObservableAsProperty] public string ProfessionAddOrEditText { get; }

        [ObservableAsProperty] public string MaritalStatusText { get; }

        [ObservableAsProperty] public string MaritalAddOrEditText { get; }

        /// <summary>
        /// The "driving since" label followed by the registration month and year, or by nothing
        /// when the profile has no registration date.
        /// </summary>
        [ObservableAsProperty] public string DrivingSinceText { get; }

        #endregion

        #region Command

        /// <summary>
        /// Every command below is created in the constructor with NoCommandsIsExecuting as its gate
        /// (the two social add commands add their own condition to it), and reports its exceptions
        /// through Exceptions.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToVerifyAccountCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToDrivingLicenseCommand { get; }

        public ReactiveCommand<Unit, Unit> ClearCacheAndDataCommand { get; }

        public ReactiveCommand<Unit, Unit> CaptureProfilePictureCommand { get; }

        public ReactiveCommand<Unit, Unit> ProfessionAddEditCommand { get; }

        public ReactiveCommand<Unit, Unit> MaritalAddEditCommand { get; }

        /// <summary>
        /// Commandable go to ChangePasswordPage command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToChangePasswordCommand { get; }

        /// <summary>
        /// Opens the Facebook sign-in. It is enabled only when no command is running and no
        /// Facebook URL is stored yet; see canExecuteFacebookAddEdit.
        /// </summary>
        public ReactiveCommand<Unit, Unit> FacebookAddEditCommand { get; }

        /// <summary>
        /// Clears the temporary Facebook values, marks them as changed and submits straight away.
        /// </summary>
        public ReactiveCommand<Unit, Unit> RemoveFacebookCommand { get; }

        public ReactiveCommand<Unit, Unit> LinkedInAddEditCommand { get; }

        public ReactiveCommand<Unit, Unit> RemoveLinkedInCommand { get; }

        /// <summary>
        /// Sends profession, marital and social data to the identity service and then syncs local
        /// settings. The two remove commands also call it.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SubmitChangesCommand { get; }

        #endregion

        #region Ctor

        /// <summary>
        /// Stores the services, wires the derived properties from UserSettings and DriverProfile,
        /// builds the commands and their enablement streams, and then links busy state to command
        /// execution.
        /// </summary>
        public DriverProfilePageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            INativeService nativeService,
            IFileManager2 fileManager2,
            IUserSettingsManager userSettingsManager,
            IMediaHelper mediaHelper,
            IBlobService blobService,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _identityService = identityService;
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _blobService = blobService;
            _userSettingsManager = userSettingsManager;
            _mediaHelper = mediaHelper;
            _fileManager2 = fileManager2;
            _nativeService = nativeService;
            #region Observable property

            // WhenAnyValue emits the current value when subscribed, so each derived property gets
            // a first value from null sources during construction, well before InitializeAsync
            // loads real data.
            var realTimeUserSetting = this.WhenAnyValue(vm => vm.UserSettings);
            var realTimeDriverProfile = this.WhenAnyValue(vm => vm.DriverProfile);

            realTimeUserSetting
                .Select(userSettings =>
                {
                    // Null settings give a null ProfessionStatus. Null matches no named case and
                    // falls through to the discard, which returns false.
                    return userSettings?.ProfessionStatus switch
                    {
                        ProfessionStatusType.Student => true,
                        ProfessionStatusType.Employed => true,
                        ProfessionStatusType.UnEmployed => true,
                        ProfessionStatusType.NotMentioned => false,
                        _ => false
                    };
                })
                .ToPropertyEx(this, vm => vm.IsProfessionStatusImageVisible)
                .DisposeWith(Disposal);

            realTimeUserSetting
                .Select(userSettings =>
                {
                    // For Employed, the title and company are joined with an @. For example, title
                    // "Driver" and company "Fleet" give "Driver@Fleet". A null part becomes empty
                    // in the concatenation, so a missing title gives "@Fleet".
                    return userSettings?.ProfessionStatus switch
                    {
                        ProfessionStatusType.Student => AppResource.student,
                        ProfessionStatusType.Employed => userSettings.EmploymentJobTitle + "@" + userSettings.EmploymentCompany,
                        ProfessionStatusType.UnEmployed => AppResource.unemployed,
                        ProfessionStatusType.NotMentioned => AppResource.professionDefaultvalue,
                        _ => AppResource.professionDefaultvalue
                    };
                })
                .ToPropertyEx(this, vm => vm.ProfessionStatusText, AppResource.professionDefaultvalue)
                .DisposeWith(Disposal);

            realTimeUserSetting
                .Select(userSettings =>
                {
                    // The button reads Edit once any profession has been chosen and Add while it
                    // is NotMentioned, unknown or the settings are null.
                    return userSettings?.ProfessionStatus switch
                    {
                        ProfessionStatusType.Student => AppResource.editText,
                        ProfessionStatusType.Employed => AppResource.editText,
                        ProfessionStatusType.UnEmployed => AppResource.editText,
                        ProfessionStatusType.NotMentioned => AppResource.addText,
                        _ => AppResource.addText
                    };
                })
                .ToPropertyEx(this, vm => vm.ProfessionAddOrEditText, AppResource.addText)
                .DisposeWith(Disposal);


            realTimeUserSetting
                .Select(userSettings =>
                {
                    // Null settings and unknown values use the same default text as NotMentioned.
                    return userSettings?.MaritalStatus switch
                    {
                        MaritalStatusType.NotMentioned => AppResource.maritalDefaultvalue,
                        MaritalStatusType.Single => AppResource.single,
                        MaritalStatusType.MarriedNoKids => AppResource.marriedWithNoKids,
                        MaritalStatusType.MarriedWithKids => AppResource.marriedWithKids,
                        _ => AppResource.maritalDefaultvalue
                    };
                })
                .ToPropertyEx(this, vm => vm.MaritalStatusText, AppResource.maritalDefaultvalue)
                .DisposeWith(Disposal);

            realTimeUserSetting
                .Select(userSettings =>
                {
                    // Follows the same Add/Edit rule as the profession button, but driven by
                    // MaritalStatus.
                    return userSettings?.MaritalStatus switch
                    {
                        MaritalStatusType.NotMentioned => AppResource.addText,
                        MaritalStatusType.Single => AppResource.editText,
                        MaritalStatusType.MarriedNoKids => AppResource.editText,
                        MaritalStatusType.MarriedWithKids => AppResource.editText,
                        _ => AppResource.addText
                    };
                })
                .ToPropertyEx(this, vm => vm.MaritalAddOrEditText, AppResource.addText)
                .DisposeWith(Disposal);

            realTimeDriverProfile
                .Select(driverProfile =>
                {
                    // A non-blank server date is parsed with the FromServerToDate format,
                    // formatted as an abbreviated month, a comma and a four-digit year, and passed
                    // through NumbersHandler.ConvertToCurrentCulture. A blank date or a null
                    // profile gives null.
                    var registrationDate =
                        !string.IsNullOrWhiteSpace(driverProfile?.RegistrationDate)
                            ? NumbersHandler.ConvertToCurrentCulture(new DateTimeHandler(driverProfile.RegistrationDate, DateFormat.FromServerToDate).Date.ToString("MMM, yyyy"))
                            : null;

                    // When registrationDate is null, it interpolates as empty, which leaves the
                    // label followed by a single trailing space.
                    return $"{AppResource.driving_since} {registrationDate}";
                })
                .ToPropertyEx(this, vm => vm.DrivingSinceText)
                .DisposeWith(Disposal);

            // CombineLatest waits until both sources have emitted. Because WhenAnyValue emits at
            // once, the first image is computed during construction, and it is recomputed on every
            // later change to either source. A loaded profile wins even when its Image is null.
            realTimeUserSetting.CombineLatest(realTimeDriverProfile).Select(changed =>
            {
                var (userSettings, driverProfile) = changed;
                if (driverProfile is not null)
                {
                    return ImageManager.GetImageSource(driverProfile.Image);
                }
                else if (userSettings is not null)
                {
                    return ImageManager.GetImageSource(userSettings.ImageUrl);
                }

                return null;
            })
                .ToPropertyEx(this, vm => vm.DriverImage)
                .DisposeWith(Disposal);

            // The same Exceptions stream is passed to every CreateCommandFromTask call below, so
            // errors from any command end up in the exception handler.
            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);
            #endregion

            CaptureProfilePictureCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureProfilePictureCommand,
                NoCommandsIsExecuting, Exceptions);

            GoToChangePasswordCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenChangePasswordCommand,
                NoCommandsIsExecuting, Exceptions);

            ProfessionAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteProfessionAddEditCommand,
                NoCommandsIsExecuting, Exceptions);

            MaritalAddEditCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteMaritalAddEditCommand,
                NoCommandsIsExecuting, Exceptions);

            // With a profile loaded, the value is true when Facebook entries are absent or all
            // have blank URLs, because All on an empty sequence is true. A null ExtraInfo or
            // SocialProfiles makes the nullable result null, which GetValueOrDefault turns into
            // false. Example: a list that holds only a LinkedIn entry enables the button; a
            // Facebook entry with a URL disables it. Without a profile, the settings URL decides,
            // and with neither source the button stays disabled. The result is then merged with
            // NoCommandsIsExecuting by CanExecuteCombiner.
            var canExecuteFacebookAddEdit = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.UserSettings, vm => vm.DriverProfile)
                    .Select(changed =>
                    {
                        var (userSettings, driverProfile) = changed;
                        if (driverProfile is not null)
                        {
                            var socialProfiles = driverProfile.ExtraInfo?.SocialProfiles;
                            var isFacebookUrlEmpty = socialProfiles?.Where(socialProfile =>
                                    socialProfile.Platform == SocialMediaPlatformType.Facebook)
                                .All(socialProfile => string.IsNullOrWhiteSpace(socialProfile.PlatformUserUrl));
                            return isFacebookUrlEmpty.GetValueOrDefault();
                        }
                        else if (userSettings is not null)
                        {
                            return string.IsNullOrWhiteSpace(userSettings.FacebookUserUrl);
                        }

                        return false;
                    }))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            FacebookAddEditCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteFacebookAddEditCommand, canExecuteFacebookAddEdit, Exceptions);

            RemoveFacebookCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteRemoveFacebookCommand, NoCommandsIsExecuting, Exceptions);

            // Follows the same rules as the Facebook stream, checking LinkedIn entries in the
            // profile or LinkedInUserUrl in the settings.
            var canExecuteLinkedInAddEdit = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.UserSettings, vm => vm.DriverProfile)
                    .Select(changed =>
                    {
                        var (userSettings, driverProfile) = changed;
                        if (driverProfile is not null)
                        {
                            var socialProfiles = driverProfile.ExtraInfo?.SocialProfiles;
                            var isLinkedInUrlEmpty = socialProfiles?.Where(socialProfile =>
                                    socialProfile.Platform == SocialMediaPlatformType.LinkedIn)
                                .All(socialProfile => string.IsNullOrWhiteSpace(socialProfile.PlatformUserUrl));
                            return isLinkedInUrlEmpty.GetValueOrDefault();
                        }
                        else if (userSettings is not null)
                        {
                            return string.IsNullOrWhiteSpace(userSettings.LinkedInUserUrl);
                        }

                        return false;
                    }))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            LinkedInAddEditCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteLinkedInAddEditCommand, canExecuteLinkedInAddEdit, Exceptions);

            RemoveLinkedInCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteRemoveLinkedInCommand, NoCommandsIsExecuting, Exceptions);

            SubmitChangesCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteSubmitChangesCommand, NoCommandsIsExecuting, Exceptions);

            ClearCacheAndDataCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteClearCacheAndDataCommand, NoCommandsIsExecuting, Exceptions);

            GoToVerifyAccountCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenVerifyAccountScreen, NoCommandsIsExecuting, Exceptions);

            GoToDrivingLicenseCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenDrivingLicenseScreen, NoCommandsIsExecuting, Exceptions);

            // Ties the page's busy state to the shared NoCommandsIsExecuting stream.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Hands the IsExecuting stream of each command to the base class as one group of
            // commands that must not run in parallel.
            RegisterNonParallelCommands(CaptureProfilePictureCommand.IsExecuting
                ,GoToChangePasswordCommand.IsExecuting
                ,ProfessionAddEditCommand.IsExecuting
                ,MaritalAddEditCommand.IsExecuting
                ,FacebookAddEditCommand.IsExecuting
                ,RemoveFacebookCommand.IsExecuting
                ,LinkedInAddEditCommand.IsExecuting
                ,RemoveLinkedInCommand.IsExecuting
                ,SubmitChangesCommand.IsExecuting
                ,SubmitChangesCommand.IsExecuting
                ,ClearCacheAndDataCommand.IsExecuting
                ,GoToVerifyAccountCommand.IsExecuting
                ,GoToDrivingLicenseCommand.IsExecuting);
        }

        /// <summary>
        /// Handler for a Xamarin.Auth authenticator result. A failed or cancelled sign-in does
        /// nothing. Otherwise it reads the access_token property from the account and passes it on
        /// to AuthChanged.
        /// </summary>
        private async void OnAuthenticationCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            if (!e.IsAuthenticated)
            {
                return;
            }

            var accessToken = e.Account.Properties["access_token"];
            await AuthChanged(accessToken);
        }

        /// <summary>
        /// Uses _isFacebookClicked to pick the provider, then fetches that provider's profile with
        /// the token. Only the temp fields and the changed flag are set here, so nothing is saved
        /// until SubmitChangesCommand runs. A null profile leaves all state as it was.
        /// </summary>
        private async Task AuthChanged(string accessToken)
        {
            if (_isFacebookClicked)
            {
                var facebookProfile = await _identityService.GetFacebookProfileAsync(accessToken);
                if (facebookProfile is not null)
                {
                    TempFacebookUserId = facebookProfile.Id;
                    TempFacebookUserUrl = facebookProfile.Link;
                    IsFacebookChanged = true;
                }
            }
            else
            {
                var linkedInProfile = await _identityService.GetLinkedInProfileAsync(accessToken);
                if (linkedInProfile is not null)
                {
                    TempLinkedInUserId = linkedInProfile.Id;
                    // The stored LinkedIn URL is a public profile address built from the returned
                    // VanityName, not a value returned as-is.
                    TempLinkedInUserUrl = $"https://www.linkedin.com/in/{linkedInProfile.VanityName}";
                    IsLinkedInChanged = true;
                }
            }
        }

        /// <summary>
        /// Builds the extra-info update from the current UserSettings, which must not be null. Null
        /// marital or profession statuses are sent as the integer value of NotMentioned.
        /// </summary>
        private UpdateExtraInfoModel CreateRequestForSaveInfo()
        {
            var saveInfoRequest = new UpdateExtraInfoModel
            {
                MaritalStatus = (int)UserSettings.MaritalStatus.GetValueOrDefault(MaritalStatusType.NotMentioned),
                ProfessionStatus = (int)UserSettings.ProfessionStatus.GetValueOrDefault(ProfessionStatusType.NotMentioned),
                StudentInstitute = UserSettings.StudentInstitute,
                ProofOfStudyDocument = UserSettings.ProofOfStudyDocument,
                EmploymentJobTitle = UserSettings.EmploymentJobTitle,
                EmploymentCompany = UserSettings.EmploymentCompany,
                EmploymentHrLetter = UserSettings.EmploymentHrLetter
            };

            // The changed flag picks the source. For example, with IsFacebookChanged false and a
            // stored id, the stored id and URL are sent. After a removal, the flag is true and the
            // temp id is null, so no Facebook entry is added at all.
            var userId = IsFacebookChanged ? TempFacebookUserId : UserSettings.FacebookUserId;
            var url = IsFacebookChanged ? TempFacebookUserUrl : UserSettings.FacebookUserUrl;
            // An entry is added only for a non-blank id. A URL is never sent without an id,
            // whatever its value.
            if (!string.IsNullOrWhiteSpace(userId))
            {
                var socialMediaProfileRequestModel = new UpdateExtraInfoModel.SocialProfile();
                socialMediaProfileRequestModel.PlatformUserId = userId;
                socialMediaProfileRequestModel.PlatformUserUrl = url;
                socialMediaProfileRequestModel.Platform = (int)SocialMediaPlatformType.Facebook;
                saveInfoRequest.SocialProfiles.Add(socialMediaProfileRequestModel);
            }

            // LinkedIn is resolved the same way: the temp values when changed, otherwise the
            // stored ones, and an entry only when the id is not blank.
            var linkedInUserId = IsLinkedInChanged ? TempLinkedInUserId : UserSettings.LinkedInUserId;
            var linkedInUrl = IsLinkedInChanged ? TempLinkedInUserUrl : UserSettings.LinkedInUserUrl;
            if (!string.IsNullOrWhiteSpace(linkedInUserId))
            {
                var socialMediaProfileRequestModel = new UpdateExtraInfoModel.SocialProfile();
                socialMediaProfileRequestModel.PlatformUserId = linkedInUserId;
                socialMediaProfileRequestModel.PlatformUserUrl = linkedInUrl;
                socialMediaProfileRequestModel.Platform = (int)SocialMediaPlatformType.LinkedIn;
                saveInfoRequest.SocialProfiles.Add(socialMediaProfileRequestModel);
            }

            return saveInfoRequest;
        }

        #region ExecuteCommand Methods

        /// <summary>
        /// Builds a preview that starts with the current DriverImage and attaches Retake and Delete
        /// actions. With no image, it goes straight to the picker. Otherwise it opens the preview
        /// page, which receives the actions and can invoke them.
        /// </summary>
        private async Task ExecuteCaptureProfilePictureCommand()
        {
            ImagePreview imagePreview = new ImagePreview
            {
                Image = DriverImage,
                Stream = null,
                EnableEdit = true,
                EnableDownload = true,
                CanDelete = true
            };
            // This settings instance is captured by both actions, which change its ImageUrl and
            // save it back.
            var userSettings = await _userSettingsManager.GetSettings();
            // Retake flow: pick and crop a square image, upload it, send a full driver update that
            // carries the new image code, update settings, then reload both sources so DriverImage
            // refreshes. It returns the new image for the preview.
            imagePreview.RetakeAction = new Func<Task<ImageSource>>(async () =>
            {
                MediaFile stream = await _mediaHelper.MediaPickerCroppedAsync(
                    new ImageCropper.Forms.Abstractions.CropImageOptions
                    {
                        AspectRatio = ImageCropper.Forms.Abstractions.AspectRatio.Square
                    },
                    true);
                // A null result from the picker means the user cancelled, so nothing is uploaded
                // or changed.
                if (stream is null)
                {
                    return null;
                }

                var uploadedImage = await _blobService.UploadImageBlobAsync(stream,
                    "profile", AzureCloudStorageContainer.Profile);
                // The update request is rebuilt from freshly fetched profile data, so every field
                // except the image carries its current server value. National ID and licence
                // blocks are copied only when present, with their image objects reduced to image
                // codes.
                var getMyProfile = await _identityService.GetDriverProfile(userSettings.UserId);
                DriverRequest request = new DriverRequest
                {
                    PhoneNumber = getMyProfile.Data.PhoneNumber,
                    FirstName = getMyProfile.Data.FirstName,
                    LastName = getMyProfile.Data.LastName,
                    ImageCode = uploadedImage.ImageCode,
                    Email = getMyProfile.Data.Email,
                    GoogleLink = getMyProfile.Data.GoogleLink,
                    FacebookLink = getMyProfile.Data.FacebookLink,
                    NationalId = getMyProfile.Data.NationalId == null
                        ? null
                        : new UpdateNationalId
                        {
                            NationalNumber = getMyProfile.Data.NationalId.NationalNumber,
                            ExpiryDate = getMyProfile.Data.NationalId.ExpiryDate,
                            FrontImage = getMyProfile.Data.NationalId.FrontImage?.ImageCode,
                            BackImage = getMyProfile.Data.NationalId.BackImage?.ImageCode,
                            SelfieImage = getMyProfile.Data.NationalId.SelfieImage?.ImageCode,
                            FirstName = getMyProfile.Data.FirstName,
                            LastName = getMyProfile.Data.LastName,
                            CountryCode = userSettings.CountryCode,
                            DateOfBirth = getMyProfile.Data.DateOfBirth
                        },
                    DrivingLicense = getMyProfile.Data.DrivingLicense == null
                        ? null
                        : new DrivingLicense
                        {
                            Number = getMyProfile.Data.DrivingLicense.Number,
                            ExpiryDate = getMyProfile.Data.DrivingLicense.ExpiryDate,
                            BackImageCode = getMyProfile.Data.DrivingLicense.BackImage?.ImageCode,
                            FrontImageCode = getMyProfile.Data.DrivingLicense.FrontImage?.ImageCode,
                            SelfieImage = getMyProfile.Data.DrivingLicense.SelfieImage?.ImageCode
                        }
                };
                //when we update driver profile, it updates user profile
                await _identityService.UpdateDriverProfile(request);

                //we also need to update user settings with image url too
                userSettings.ImageUrl = uploadedImage.ImageCode;
                // Settings are saved before they are read back, so the reassignment below holds
                // the new image code.
                await _userSettingsManager.UpdateProfile(userSettings);
                var newUserSettings = await _userSettingsManager.GetSettings();
                // These reassignments, not the changes made in place, are what make DriverImage
                // and the other bindings recompute.
                UserSettings = newUserSettings;
                var getMyAccount = await _identityService.GetDriverProfile(userSettings.UserId);
                DriverProfile = getMyAccount.Data;
                // The preview shows the image through its blob URI, built from the code that the
                // upload returned.
                return ImageSource.FromUri(ImageManager.GetBlobImageUri(uploadedImage.ImageCode));
            });
            // An async lambda wrapped in an Action has nowhere to send its exceptions, so the body
            // catches them itself and passes them to the exception handler.
            imagePreview.DeleteAction = new Action(async () =>
            {
                try
                {
                // The preview fields are cleared first so the preview page stops showing the old
                // image while the server calls run.
                imagePreview.Stream = null;
                imagePreview.Image = null;
                imagePreview.Url = null;
                var getMyProfile = await _identityService.GetDriverProfile(userSettings.UserId);
                DriverRequest request = new DriverRequest
                {
                    PhoneNumber = getMyProfile.Data.PhoneNumber,
                    FirstName = getMyProfile.Data.FirstName,
                    LastName = getMyProfile.Data.LastName,
                    ImageCode = null,
                    Email = getMyProfile.Data.Email,
                    GoogleLink = getMyProfile.Data.GoogleLink,
                    FacebookLink = getMyProfile.Data.FacebookLink,
                    NationalId = getMyProfile.Data.NationalId == null
                        ? null
                        : new UpdateNationalId
                        {
                            NationalNumber = getMyProfile.Data.NationalId.NationalNumber,
                            ExpiryDate = getMyProfile.Data.NationalId.ExpiryDate,
                            FrontImage = getMyProfile.Data.NationalId.FrontImage?.ImageCode,
                            BackImage = getMyProfile.Data.NationalId.BackImage?.ImageCode,
                            SelfieImage = getMyProfile.Data.NationalId.SelfieImage?.ImageCode,
                            FirstName = getMyProfile.Data.FirstName,
                            LastName = getMyProfile.Data.LastName,
                            CountryCode = userSettings.CountryCode,
                            DateOfBirth = getMyProfile.Data.DateOfBirth
                        },
                    DrivingLicense = getMyProfile.Data.DrivingLicense == null
                        ? null
                        : new DrivingLicense
                        {
                            Number = getMyProfile.Data.DrivingLicense.Number,
                            ExpiryDate = getMyProfile.Data.DrivingLicense.ExpiryDate,
                            BackImageCode = getMyProfile.Data.DrivingLicense.BackImage?.ImageCode,
                            FrontImageCode = getMyProfile.Data.DrivingLicense.FrontImage?.ImageCode,
                            SelfieImage = getMyProfile.Data.DrivingLicense.SelfieImage?.ImageCode
                        }
                }; //when we update driver profile, it updates user profile
                // This is the same full update as in Retake, but with ImageCode set to null.
                await _identityService.UpdateDriverProfile(request);

                //we also need to update user settings with image url too
                userSettings.ImageUrl = null;
                await _userSettingsManager.UpdateProfile(userSettings);
                var newUserSettings = await _userSettingsManager.GetSettings();
                UserSettings = newUserSettings;
                var getMyAccount = await _identityService.GetDriverProfile(userSettings.UserId);
                DriverProfile = getMyAccount.Data;
                }
                catch (Exception ex)
                {
                    _exceptionHandler.Handle(ex);
                }
            });
            // The preview was seeded with DriverImage, so this branch runs when neither the
            // profile nor the settings supplied an image.
            if (imagePreview.Image is null)
            {
                // The null-coalescing fallback keeps the await valid if RetakeAction is ever
                // unset. Here it has just been assigned, so the picker opens.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                // The preview object, with both actions attached, is passed to the image preview
                // page as a navigation parameter.
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters
                    {
                        {"ImagePreview", imagePreview}
                    });
            }

        }

        private async Task ExecuteOpenChangePasswordCommand()
        {
            // Passes the FromAccountSetting mode so the change-password page knows it was opened
            // from account settings.
            await NavigationService.NavigateAsync("Identity_ChangePassword",
                new (string, object)[]
                {
                    (nameof(ChangePasswordPageMode), ChangePasswordPageMode.FromAccountSetting)
                });
        }

        private async Task ExecuteProfessionAddEditCommand()
        {
            // Profession and marital edits happen on their own pages. The new values appear here
            // through the back-navigation reload in OnNavigatedTo.
            await NavigationService.NavigateAsync("Identity_Profession");
        }

        private async Task ExecuteMaritalAddEditCommand()
        {
            await NavigationService.NavigateAsync("Identity_Marital");
        }

        /// <summary>
        /// Runs on the main thread because WebAuthenticator opens browser UI. The flag is set
        /// before sign-in so that AuthChanged fetches the Facebook profile. A TaskCanceledException
        /// from the authenticator is swallowed, which leaves state unchanged. Any other exception
        /// propagates to the command's Exceptions.
        /// </summary>
        private async Task ExecuteFacebookAddEditCommand()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                _isFacebookClicked = true;
                var authUrl = new Uri(
                    "https://www.facebook.com/v13.0/dialog/oauth/?client_id=YOUR_FACEBOOK_APP_ID&redirect_uri=https://www.facebook.com/connect/login_success.html&response_type=token&scope=email,user_link");
                WebAuthenticatorOptions webAuthenticatorOptions = new WebAuthenticatorOptions
                {
                    Url = authUrl,
                    CallbackUrl = new Uri("xamarinessentials://"),
                    PrefersEphemeralWebBrowserSession = false
                };
                try
                {
                    // The access token from the browser callback goes straight to AuthChanged,
                    // which fills only the temp Facebook fields.
                    var authResult = await WebAuthenticator.AuthenticateAsync(webAuthenticatorOptions);
                    await AuthChanged(authResult.AccessToken);
                }
                catch (TaskCanceledException)
                {
                }
            });
        }

        /// <summary>
        /// Null temp values with the changed flag set make the submit send no Facebook entry and
        /// write nulls into the stored Facebook id and URL.
        /// </summary>
        private async Task ExecuteRemoveFacebookCommand()
        {
            TempFacebookUserId = null;
            TempFacebookUserUrl = null;
            IsFacebookChanged = true;
            await SubmitChangesCommand.Execute();
        }

        private async Task ExecuteLinkedInAddEditCommand()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Set to false so that AuthChanged fetches the LinkedIn profile for the returned
                // token.
                _isFacebookClicked = false;
                var authUrl = new Uri(
                    "https://www.linkedin.com/oauth/v2/authorization?client_id=YOUR_LINKEDIN_CLIENT_ID&redirect_uri=https://www.redirect.example&response_type=token&scope=r_liteprofile");
                WebAuthenticatorOptions webAuthenticatorOptions = new WebAuthenticatorOptions
                {
                    Url = authUrl,
                    CallbackUrl = new Uri("xamarinessentials://"),
                    PrefersEphemeralWebBrowserSession = false
                };
                try
                {
                    var authResult = await WebAuthenticator.AuthenticateAsync(webAuthenticatorOptions);
                    await AuthChanged(authResult.AccessToken);
                }
                catch (TaskCanceledException)
                {
                }
            });
        }

        /// <summary>
        /// Mirrors the Facebook removal: the submit sends no LinkedIn entry and clears the stored
        /// LinkedIn values.
        /// </summary>
        private async Task ExecuteRemoveLinkedInCommand()
        {
            TempLinkedInUserId = null;
            TempLinkedInUserUrl = null;
            IsLinkedInChanged = true;
            await SubmitChangesCommand.Execute();
        }

        /// <summary>
        /// The server update runs first. If it throws, the command ends before settings are
        /// touched, and the temp values and flags stay as they were.
        /// </summary>
        private async Task ExecuteSubmitChangesCommand()
        {
            await _identityService.UpdateExtraInfo(CreateRequestForSaveInfo());
            //Save new facebook & LinkedIn profile link to the setting when request succeeded. Otherwise don't save to setting!
            if (IsFacebookChanged)
            {
                UserSettings.FacebookUserId = TempFacebookUserId;
                UserSettings.FacebookUserUrl = TempFacebookUserUrl;
            }

            if (IsLinkedInChanged)
            {
                UserSettings.LinkedInUserId = TempLinkedInUserId;
                UserSettings.LinkedInUserUrl = TempLinkedInUserUrl;
            }

            // Persists the settings instance that was just changed in place, before the temp state
            // is cleared.
            await _userSettingsManager.UpdateProfile(UserSettings);

            //Clean temp data and Rest it to user settings
            TempFacebookUserId = null;
            // With the flags reset, the next request built by CreateRequestForSaveInfo falls back
            // to the stored values that were just saved.
            TempFacebookUserUrl = null;
            IsFacebookChanged = false;
            TempLinkedInUserId = null;
            TempLinkedInUserUrl = null;
            IsLinkedInChanged = false;

            // Reassigning from a fresh read is what makes the derived properties and the
            // can-execute streams recompute. The changes made in place above do not trigger them.
            UserSettings = await _userSettingsManager.GetSettings();
        }

        /// <summary>
        /// Opens a confirmation popup that carries two commands. Decline only closes the popup.
        /// Accept closes it first, then clears app data and cache, shows a notice and closes the
        /// app, in that order.
        /// </summary>
        private async Task ExecuteClearCacheAndDataCommand()
        {
            var acceptCommand = new Command(async () =>
            {
                await NavigationService.GoBackAsync();
                // The popup is dismissed before the data is cleared, so navigation happens while
                // the app's state is still intact.
                _fileManager2.ClearApplicationDataAndCache();
                await _pageDialogService.DisplayAlertAsync(null, AppResource.ApplicationDataDeletedText,
                    Core.FE.XAM.Resources.AppResource.ok);
                // The notice is awaited so the user sees it before the app closes.
                _nativeService.CloseApp();
            });

            var declineCommand = new Command(async () =>
            {
                await NavigationService.GoBackAsync();
            });

            // The popup gets its texts and commands as named navigation parameters. FirstOption
            // and FirstCommand form the cancel pair, and SecondOption and SecondCommand form the
            // confirm pair.
            await NavigationService.NavigateAsync("ConfirmationPopup",
                new NavigationParameters
                {
                    { "Title", AppResource.DeleteApplicationDataText },
                    { "Body", AppResource.confirmDeletingApplicationDataText },
                    { "FirstOption", AppResource.cancel },
                    { "SecondOption", AppResource.ok },
                    { "FirstCommand", declineCommand },
                    { "SecondCommand", acceptCommand }
                });
        }

        private async Task ExecuteOpenVerifyAccountScreen()
        {
            await NavigationService.NavigateAsync("Identity_VerifyAccount");
        }

        private async Task ExecuteOpenDrivingLicenseScreen()
        {
            await NavigationService.NavigateAsync("Identity_DrivingLicense");
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Settings must load first because their UserId is needed to fetch the driver profile.
        /// Exceptions from either call are not caught here.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            UserSettings = await _userSettingsManager.GetSettings();

            var getMyAccount = await _identityService.GetDriverProfile(UserSettings.UserId);
            DriverProfile = getMyAccount.Data;
        }

        /// <summary>
        /// Declared async void, so failures cannot reach a caller and are caught and sent to the
        /// exception handler. Both sources are reloaded only on back navigation, for example after
        /// returning from the profession or marital page, so changes made there appear on this
        /// page.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                try
                {
                    UserSettings = await _userSettingsManager.GetSettings();
                    var getMyAccount = await _identityService.GetDriverProfile(UserSettings.UserId);
                    DriverProfile = getMyAccount.Data;
                }
                catch (Exception ex)
                {
                    _exceptionHandler.Handle(ex);
                }
            }
        }

        #endregion

        #endregion
    }
}
