/*
 * Backs a page where the user edits first name, last name and email and sets or removes a profile
 * picture, optionally as one step of a verification flow. InitializeAsync reads the stored user
 * settings and, for drivers and car owners, the server profile image, then seeds the three
 * validatable fields. Reactive pipelines built in the constructor derive UserImage, IsDrarino and
 * IsPartOfProcess from the reactive properties, and these feed the command enable rules. Save
 * rebuilds a full profile update from the server profile plus the edited fields, and Skip asks for
 * confirmation first; both then move on to the next required verification page. The picture
 * command uploads a cropped image or deletes the current one through callbacks on an ImagePreview
 * object.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Settings;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using ImageCropper.Forms.Abstractions;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Segment;
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Common.Models.Profile;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class ImageAndEmailPageViewModel : ReactivePageViewModel
    {
        #region Properties
        /// <summary>
        /// Shared with the other verification pages through navigation parameters; it stays null
        /// when the page is opened without one, which keeps IsPartOfProcess false.
        /// </summary>
        [Reactive]
        public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; }
        [Reactive]
        public UserRole UserRole { get; set; }
        /// <summary>
        /// A file picked on the device; while it is non-null it wins over CurrentUserImage when
        /// UserImage is computed.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskImage { get; set; }
        /// <summary>
        /// The stored profile image; InitializeAsync sets it only when the profile image reports
        /// IsValid, and the picture callbacks replace or clear it.
        /// </summary>
        [Reactive]
        public Core.FE.XAM.Models.Image CurrentUserImage { get; set; }
        [Reactive]
        public ValidatableObject<string> FirstName { get; set; }
        [Reactive]
        public ValidatableObject<string> LastName { get; set; }
        [Reactive]
        public ValidatableObject<string> Email { get; set; }

        /// <summary>
        /// True only when UserRole is Driver; it is false until the first value arrives.
        /// </summary>
        [ObservableAsProperty]
        public bool IsDrarino { get; } = false;

        /// <summary>
        /// True when the tracker and its UserVerificationStatus are both non-null. It enables Skip
        /// and decides whether Save goes back or advances to the next verification step.
        /// </summary>
        [ObservableAsProperty]
        public bool IsPartOfProcess { get; } = false;

        /// <summary>
        /// Computed from OnDiskImage and CurrentUserImage in the constructor; null when neither is
        /// set.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource UserImage { get; }
        #endregion

        #region Commands
        /// <summary>Validate FirstName command.</summary>
        public DelegateCommand ValidateFirstNameCommand => new RequiredValidationCommand<string>(FirstName, AppResource.firstName);

        /// <summary>Validate LastName command.</summary>
        public DelegateCommand ValidateLastNameCommand => new RequiredValidationCommand<string>(LastName, AppResource.lastName);

        /// <summary>Validate Email command.</summary>
        public DelegateCommand ValidateEmailCommand => new EmailValidationCommand<string>(Email);

        /// <summary>Skip command.</summary>
        public ReactiveCommand<Unit, Unit> SkipCommand { get; set; }

        /// <summary>Capture Profile Picture command.</summary>
        public ReactiveCommand<Unit, Unit> CaptureProfilePictureCommand { get; set; }

        /// <summary>Save command.</summary>
        public ReactiveCommand<Unit, Unit> SaveCommand { get; set; }

        #endregion

        /// <summary>Page dialog <see cref="IPageDialogService" />.</summary>
        private readonly IPageDialogService _pageDialogService;

        /// <summary>User Settings <see cref="IUserSettingsManager" />.</summary>
        private readonly IUserSettingsManager _userSettingsManager;

        /// <summary>Identity service <see cref="IIdentityService" />.</summary>
        private readonly IIdentityService _identityService;

        /// <summary>Media helper <see cref="IMediaHelper" />.</summary>
        private readonly IMediaHelper _mediaHelper;

        /// <summary>Blob service <see cref="IBlobService" />.</summary>
        private readonly IBlobService _blobService;

        /// <summary>Initializes a new instance of the <see cref="ImageAndEmailPageViewModel" /> class.</summary>
        /// <param name="navigationService"><see cref="INavigationService" />.</param>
        /// <param name="cultureManager"><see cref="ICultureManager" />.</param>
        /// <param name="pageDialogService"><see cref="IPageDialogService" />.</param>
        /// <param name="exceptionHandler"><see cref="IExceptionHandler" />.</param>
        /// <param name="userSettingsManager"><see cref="IUserSettingsManager" />.</param>
        /// <param name="mediaHelper"><see cref="IMediaHelper" />.</param>
        /// <param name="blobService"><see cref="IBlobService" />.</param>
        /// <param name="identityService"><see cref="IIdentityService" />.</param>
        public ImageAndEmailPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IMediaHelper mediaHelper,
            IBlobService blobService,
            IIdentityService identityService)
            : base(navigationService, cultureManager)
        {
            //Dependencies
            _pageDialogService = pageDialogService;
            _userSettingsManager = userSettingsManager;
            _identityService = identityService;
            _mediaHelper = mediaHelper;
            _blobService = blobService;

            #region Properties

            // Created before the bindings below so the WhenAnyValue chains on FirstName.Value,
            // LastName.Value and Email.Value have a non-null object to observe.
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();

            #endregion

            #region OneWayBinding

            // WhenAnyValue emits the current value on subscription, so each derived property gets
            // an initial value right away.
            var userRolePropertyObservable = this.WhenAnyValue(vm => vm.UserRole);
            var onDiskImagePropertyObservable = this.WhenAnyValue(vm => vm.OnDiskImage);
            var currentUserImagePropertyObservable = this.WhenAnyValue(vm => vm.CurrentUserImage);

            userRolePropertyObservable.Select(userRole => userRole == UserRole.Driver)
                .ToPropertyEx(this, vm => vm.IsDrarino)
                .DisposeWith(Disposal);

            // CombineLatest emits only after both sources have emitted; both do so immediately, so
            // UserImage is computed at once and again after every change to either property.
            onDiskImagePropertyObservable.CombineLatest(currentUserImagePropertyObservable)
                .Select(changed =>
                {
                    //Not on disk
                    if (changed.Item1 is null)
                    {
                        // With no local file the stored image is used, converted by ImageManager
                        // at square size; with neither image the result is null.
                        return changed.Item2 is null
                            ? null
                            : ImageManager.GetImageSource(changed.Item2, size: ImageSize.Square);
                    }
                    else
                    {
                        // The factory runs when the image is loaded, so each load opens a fresh
                        // stream from the picked file instead of reusing a consumed one.
                        return ImageSource.FromStream(() => changed.Item1.GetStream());
                    }

                })
                .ToPropertyEx(this, vm => vm.UserImage)
                .DisposeWith(Disposal);

            var uDSTPropertyObservable = this.WhenAnyValue(vm => vm.UserDocumentStatusTracker);
            var uSPropertyObservable = this.WhenAnyValue(vm => vm.UserDocumentStatusTracker.UserVerificationStatus);

            // Example: with a tracker whose UserVerificationStatus is null the result is false, so
            // Skip stays disabled and Save just goes back.
            uDSTPropertyObservable.CombineLatest(uSPropertyObservable, (userDocumentStatusTracker, userVerificationStatus) => userDocumentStatusTracker != null && userVerificationStatus != null)
                .ToPropertyEx(this, vm => vm.IsPartOfProcess)
                .DisposeWith(Disposal);

            // Failures from all three commands reach the injected handler here. DeleteAction also
            // pushes its own errors into this stream.
            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Commands
            var skipCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.IsPartOfProcess))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            // Skip is gated on IsPartOfProcess as well as on idle commands, because its handler
            // reads UserDocumentStatusTracker.UserVerificationStatus, which is only known to be
            // non-null in that state.
            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand, skipCanExecute, Exceptions);

            // Capture needs only idle commands, so it works both inside and outside the
            // verification flow.
            CaptureProfilePictureCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureProfilePictureCommand, NoCommandsIsExecuting, Exceptions);

            // Save needs idle commands and all three fields non-blank. Example: Email of "  "
            // makes the fourth tuple value false and disables Save. Email format is checked only
            // by ValidateEmailCommand, not here.
            var saveCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.FirstName.Value, firstName => !string.IsNullOrWhiteSpace(firstName)),
                this.WhenAnyValue(vm => vm.LastName.Value, lastName => !string.IsNullOrWhiteSpace(lastName)),
                this.WhenAnyValue(vm => vm.Email.Value, email => !string.IsNullOrWhiteSpace(email)))
                .Select(values => values.Item1 && values.Item2 && values.Item3 && values.Item4);
            SaveCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSaveCommand, saveCanExecute, Exceptions);

            #endregion

            #region General

            // The page busy state follows NoCommandsIsExecuting, so it is busy while any of the
            // registered commands runs.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The three IsExecuting streams are registered together; NoCommandsIsExecuting gates
            // each command, so one command starting disables the others.
            RegisterNonParallelCommands(SkipCommand.IsExecuting, CaptureProfilePictureCommand.IsExecuting, SaveCommand.IsExecuting);

            #endregion
        }

        #region Methods
        /// <summary>Execute Skip command in async way.</summary>
        private async Task ExecuteSkipCommand()
        {
            // DisplayAlertAsync returns true only for the accept button (ok); choosing back leaves
            // the page and tracker untouched.
            if (await _pageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, AppResource.laterErrorMessage, AppResource.ok, AppResource.back))
            {
                var userSettings = await _userSettingsManager.GetSettings();
                // Records the skip in Segment under the sanitized settings id.
                Analytics.Client.Track(userSettings.GetSanitizedUserSettingsSegmentId(), "Skipped Profile Picture and Email", Settings.SegmentContext);

                // The tracker object is passed on by reference, so the next page sees this step as
                // Skipped.
                UserDocumentStatusTracker.ProfileImageActionStatus = ActionStatus.Skipped;

                // The checks run in a fixed order and the first required step wins. Example: with
                // identification and payment both required, the user goes to
                // Identity_VerifyAccount, and payment is reached later from that page.
                if (UserDocumentStatusTracker.UserVerificationStatus.IsIdentificationDocumentRequired)
                {
                    await NavigationService.NavigateAsync("Identity_VerifyAccount", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else if (UserDocumentStatusTracker.UserVerificationStatus.IsDriversLicenseRequired)
                {
                    await NavigationService.NavigateAsync("Identity_DrivingLicense", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
                {
                    await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else
                {
                    // Nothing else is required, so a skip returns to the previous page. Save
                    // instead opens the thank-you page.
                    await NavigationService.GoBackAsync();
                }
            }
        }

        /// <summary>
        /// With no stored image this opens the cropped picker directly through RetakeAction.
        /// Otherwise it opens the preview page with the retake and delete callbacks attached.
        /// </summary>
        private async Task ExecuteCaptureProfilePictureCommand()
        {
            var imagePreview = new ImagePreview
            {
                Image = UserImage,
                Stream = OnDiskImage,
                EnableEdit = true,
                EnableDownload = true,
                CanDelete = true
            };

            // Replaces the initializer's Image. Without a stored image the preview image is null
            // even if a local file exists, which sends the flow straight to the picker below.
            imagePreview.Image = CurrentUserImage is null ? null : UserImage;

            // Fetched once and captured by both callbacks, which change ImageUrl on this same
            // settings object before saving it.
            var userSettings = await _userSettingsManager.GetSettings();

            imagePreview.RetakeAction = async () =>
            {
                // The picker result is cropped square (1:1), to match the square size used for the
                // stored image in UserImage.
                OnDiskImage = await _mediaHelper.MediaPickerCroppedAsync(new CropImageOptions
                {
                    AspectRatio = AspectRatio.ASPECT_RATIO_1_1
                });
                if (OnDiskImage is not null)
                {
                    // The upload must finish first because its ImageCode is what the identity
                    // service and local settings store. A failure here stops the later updates.
                    var uploadedImage = await _blobService.UploadImageBlobAsync(OnDiskImage,
                        "profile", AzureCloudStorageContainer.Profile);
                    CurrentUserImage = uploadedImage;
                    await _identityService.UpdateUserProfilePicture(uploadedImage.ImageCode);
                    userSettings.ImageUrl = uploadedImage.ImageCode;
                    await _userSettingsManager.UpdateProfile(userSettings);
                    // Returns a URI source for the uploaded blob so the preview page can show the
                    // new image.
                    return ImageSource.FromUri(ImageManager.GetBlobImageUri(uploadedImage.ImageCode));
                }

                // A cancelled pick leaves OnDiskImage null; clearing CurrentUserImage too makes
                // UserImage null.
                CurrentUserImage = null;
                return null;
            };

            // Clears the preview fields and both view model images first, so the UI empties before
            // the server and local settings are updated.
            imagePreview.DeleteAction = async () =>
            {
                try
                {
                imagePreview.Stream = null;
                imagePreview.Image = null;
                imagePreview.Url = null;
                OnDiskImage = null;
                CurrentUserImage = null;
                await _identityService.UpdateUserProfilePicture(null);
                userSettings.ImageUrl = null;
                await _userSettingsManager.UpdateProfile(userSettings);
                }
                catch (Exception ex)
                {
                    // The callback is not a command, so the error is pushed into Exceptions by
                    // hand to reach the handler subscribed in the constructor.
                    Exceptions.OnNext(ex);
                }
            };

            if (imagePreview.Image is null)
            {
                // RetakeAction was just assigned, so it runs here; the completed null task only
                // covers a null delegate.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                // The preview page gets the whole ImagePreview, including the retake and delete
                // callbacks that act on this view model.
                await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
                    {
                        { nameof(ImagePreview), imagePreview }
                    });
            }
        }

        /// <summary>Execute save command in async way.</summary>
        private async Task ExecuteSaveCommand()
        {
            // Reads the settings again so the user id, country code and stored email are current.
            var userSettings = await _userSettingsManager.GetSettings();

            // Only CarOwner and Driver send a server update. Any other role skips straight to
            // saving the email locally.
            switch (UserRole)
            {
                case UserRole.CarOwner:
                    // The full owner profile is read so every field not edited here is sent back
                    // unchanged.
                    var ownerProfileResponse = await _identityService.GetOwnerProfile(userSettings.UserId);
                    // Only FirstName, LastName and Email come from the page. ImageCode is the
                    // server's current value, because picture changes are saved by the capture
                    // callbacks. The NationalId names are the profile's existing names, not the
                    // edited fields.
                    var updateOwnerRequest = new OwnerRequest
                    {
                        PhoneNumber = ownerProfileResponse.Data.PhoneNumber,
                        FirstName = FirstName.Value,
                        LastName = LastName.Value,
                        ImageCode = ownerProfileResponse.Data.Image?.ImageCode,
                        Email = Email.Value,
                        GoogleLink = ownerProfileResponse.Data.GoogleLink,
                        FacebookLink = ownerProfileResponse.Data.FacebookLink,
                        NationalId = ownerProfileResponse.Data.NationalId is null ? null : new NationalId
                        {
                            NationalNumber = ownerProfileResponse.Data.NationalId.NationalNumber,
                            FrontImage = ownerProfileResponse.Data.NationalId.FrontImage?.ImageCode,
                            BackImage = ownerProfileResponse.Data.NationalId.BackImage?.ImageCode,
                            SelfieImage = ownerProfileResponse.Data.NationalId?.SelfieImage?.ImageCode,
                            FirstName = ownerProfileResponse.Data.FirstName,
                            LastName = ownerProfileResponse.Data.LastName,
                            CountryCode = userSettings.CountryCode
                        }
                    };
                    await _identityService.UpdateOwnerProfile(updateOwnerRequest);
                    break;
                case UserRole.Driver:
                    // The driver request also carries DateOfBirth inside the national id and a
                    // DrivingLicense block copied from the profile. Each block is null when the
                    // profile has none.
                    var driverProfile = await _identityService.GetDriverProfile(userSettings.UserId);
                    var updateDriverRequest = new DriverRequest
                    {
                        PhoneNumber = driverProfile.Data.PhoneNumber,
                        FirstName = FirstName.Value,
                        LastName = LastName.Value,
                        ImageCode = driverProfile.Data.Image?.ImageCode,
                        Email = Email.Value,
                        GoogleLink = driverProfile.Data.GoogleLink,
                        FacebookLink = driverProfile.Data.FacebookLink,
                        NationalId = driverProfile.Data.NationalId is null ? null : new UpdateNationalId
                        {
                            NationalNumber = driverProfile.Data.NationalId.NationalNumber,
                            FrontImage = driverProfile.Data.NationalId.FrontImage?.ImageCode,
                            BackImage = driverProfile.Data.NationalId.BackImage?.ImageCode,
                            SelfieImage = driverProfile.Data.NationalId.SelfieImage?.ImageCode,
                            FirstName = driverProfile.Data.FirstName,
                            LastName = driverProfile.Data.LastName,
                            CountryCode = userSettings.CountryCode,
                            DateOfBirth = driverProfile.Data.DateOfBirth
                        },
                        DrivingLicense = driverProfile.Data.DrivingLicense is null ? null : new DrivingLicense
                        {
                            Number = driverProfile.Data.DrivingLicense.Number,
                            ExpiryDate = driverProfile.Data.DrivingLicense.ExpiryDate,
                            BackImageCode = driverProfile.Data.DrivingLicense.BackImage?.ImageCode,
                            FrontImageCode = driverProfile.Data.DrivingLicense.FrontImage?.ImageCode,
                            SelfieImage = driverProfile.Data.DrivingLicense.SelfieImage?.ImageCode
                        }
                    };
                    await _identityService.UpdateDriverProfile(updateDriverRequest);
                    break;
            }

            // Runs only after the server update returns, so a failed update leaves the local email
            // unchanged.
            userSettings.Email = Email.Value;
            await _userSettingsManager.UpdateProfile(userSettings);

            // Outside the verification flow a save just returns to the previous page.
            if (!IsPartOfProcess)
            {
                await NavigationService.GoBackAsync();
            }
            else
            {
                // Marks the step Completed on the shared tracker before choosing the next page.
                // The page order is the same as in Skip.
                UserDocumentStatusTracker.ProfileImageActionStatus = ActionStatus.Completed;

                if (UserDocumentStatusTracker.UserVerificationStatus.IsIdentificationDocumentRequired)
                {
                    await NavigationService.NavigateAsync("Identity_VerifyAccount", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else if (UserDocumentStatusTracker.UserVerificationStatus.IsDriversLicenseRequired)
                {
                    await NavigationService.NavigateAsync("Identity_DrivingLicense", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
                {
                    await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
                else
                {
                    // With nothing left to verify, a completed step ends on the thank-you page,
                    // not a back navigation.
                    await NavigationService.NavigateAsync("Identity_VerificationThankYou", new NavigationParameters
                                        { { nameof(UserDocumentStatusTracker), UserDocumentStatusTracker } });
                }
            }
        }

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The tracker is optional. Without it the page works as a plain profile editor and the
            // status is not touched.
            if (parameters.TryGetValue(nameof(UserDocumentStatusTracker), out UserDocumentStatusTracker userDocumentStatusTracker))
            {
                UserDocumentStatusTracker = userDocumentStatusTracker;
                // Marks this page as the active step of the flow.
                UserDocumentStatusTracker.ProfileImageActionStatus = ActionStatus.Current;
            }

            var userSettings = await _userSettingsManager.GetSettings();

            // Setting UserRole drives IsDrarino and selects the profile endpoint below.
            UserRole = userSettings.UserRole;

            switch (UserRole)
            {
                case UserRole.Driver:
                    var driverProfileResponse = await _identityService.GetDriverProfile(userSettings.UserId);
                    // The == true test treats a missing image as invalid, so CurrentUserImage
                    // stays null and UserImage stays null or local.
                    if (driverProfileResponse.Data.Image?.IsValid == true)
                    {
                        CurrentUserImage = driverProfileResponse.Data.Image;
                    }
                    break;
                case UserRole.CarOwner:
                    var ownerProfileResponse = await _identityService.GetOwnerProfile(userSettings.UserId);
                    if (ownerProfileResponse.Data.Image?.IsValid == true)
                    {
                        CurrentUserImage = ownerProfileResponse.Data.Image;
                    }
                    break;
            }

            // Only non-blank stored values overwrite the fields, so an empty settings name does
            // not clear what the field already holds.
            if (!string.IsNullOrWhiteSpace(userSettings.FirstName))
            {
                FirstName.Value = userSettings.FirstName;
            }

            if (!string.IsNullOrWhiteSpace(userSettings.LastName))
            {
                LastName.Value = userSettings.LastName;
            }

            if (!string.IsNullOrWhiteSpace(userSettings.Email))
            {
                Email.Value = userSettings.Email;
            }
        }

        /// <inheritdoc />
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // When this page is left by a Back navigation inside the flow, the step status is
            // reset to Current on the shared tracker.
            if (parameters.GetNavigationMode() == NavigationMode.Back && IsPartOfProcess)
            {
                UserDocumentStatusTracker.ProfileImageActionStatus = ActionStatus.Current;
            }
        }

        #endregion
    }
}
