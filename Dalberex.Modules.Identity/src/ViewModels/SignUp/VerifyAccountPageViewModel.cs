/*
 * Drives an identity-verification screen. The user supplies either a national ID (number plus
 * front and back photos) or a passport (number, photo, birth date and country) and submits it. The
 * constructor wires reactive pipelines. User settings and fetched owner or driver profiles derive
 * the role, the active identity profile, edit permission, rejection flags and button text, and
 * they fill still-empty fields once data arrives. `InitializeAsync` loads that data, and its
 * property assignments are what set those pipelines running. Capture commands take or preview
 * photos, submit sends an `UpdateNationalId` and updates the stored settings, and both submit and
 * skip pass the shared `UserDocumentStatusTracker` to the next onboarding screen.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using DynamicData;
using Dalberex.Common.Enums;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Common.Validations.Commands;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Segment;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Command = Prism.Commands.DelegateCommand;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    /// <summary>
    /// Each subscription made in the constructor is added to `Disposal`, so the view model's
    /// pipelines live as long as that container. All six commands share the `NoCommandsIsExecuting`
    /// gate.
    /// </summary>
    public sealed class VerifyAccountPageViewModel : ReactivePageViewModel
    {
        #region -- Private fields --

        private readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Shows the country picker pop-up and returns the chosen `UserCountry`.
        /// </summary>
        private readonly IPopUpService _popUpService;
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// Takes photos for the three document images and deletes previously uploaded images by
        /// their code.
        /// </summary>
        private readonly IMediaHelper _mediaHelper;
        /// <summary>
        /// Queried once in `InitializeAsync` to find the user's country by code.
        /// </summary>
        private readonly ICountryService _countryService;
        /// <summary>
        /// Loads owner and driver profiles and sends the final `UpdateNationalId` request.
        /// </summary>
        private readonly IIdentityService _identityService;

        #endregion

        #region -- Public properties --

        /// <summary>
        /// -1 means nothing is chosen yet, 0 is national ID and 1 is passport, matching the order
        /// of `IdentityTypes`. The prefill pipeline only writes this while it is still -1, and
        /// submit validation and the submitted payload both branch on it.
        /// </summary>
        [Reactive] public int SelectedIdentityTypeIndex { get; set; } = -1;

        /// <summary>
        /// Order matters: position 0 must stay national ID and position 1 passport, because
        /// `SelectedIdentityTypeIndex` is compared against these positions elsewhere.
        /// </summary>
        [Reactive] public ObservableCollection<BaseLookup> IdentityTypes { get; set; }

        [Reactive] public ValidatableObject<string> FirstName { get; set; }

        [Reactive] public ValidatableObject<string> LastName { get; set; }

        [Reactive] public ValidatableObject<string> IdNumber { get; set; }

        [Reactive] public ValidatableObject<string> PassportNumber { get; set; }

        [Reactive] public ValidatableObject<string> CountryName { get; set; }

        /// <summary>
        /// Not typed by the user. The front-image pipeline writes the server image code, else the
        /// image URL, else the local file path, so that the required-validation command can check
        /// that some image exists.
        /// </summary>
        [Reactive] public ValidatableObject<string> FrontIdImagePath { get; set; }

        [Reactive] public ValidatableObject<string> BackIdImagePath { get; set; }

        [Reactive] public ValidatableObject<string> PassportPhotoImagePath { get; set; }

        /// <summary>
        /// Set from a valid national ID number (always overwritten) or from the profile (only while
        /// null). Submit reads `.Value` from it, so it must be non-null by then.
        /// </summary>
        [Reactive] public DateTime? SelectedDateOfBirth { get; set; }

        [Reactive] public DateTime? SelectedExpiryDate { get; set; }

        /// <summary>
        /// Holds the birth date as a tick count in text form rather than a formatted date. It
        /// exists only so the string-based required validation can run; null when no date is
        /// picked.
        /// </summary>
        [Reactive] public ValidatableObject<string> BirthDateValue { get; set; }

        /// <summary>
        /// Formatted in `DateFormat.Submit` and parsed back in that same format when submitting.
        /// </summary>
        [Reactive] public ValidatableObject<string> ExpiryDateValue { get; set; }

        /// <summary>
        /// Chosen automatically in `InitializeAsync` or by the picker. Passport submission is
        /// disabled while it is null, and its code is sent for passports.
        /// </summary>
        [Reactive] public UserCountry Country { get; set; }

        [Reactive] public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Only present when this screen is opened as a step of the onboarding flow. Its presence
        /// drives `IsPartOfProcess`, and it is forwarded to whichever screen comes next.
        /// </summary>
        [Reactive] public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; }

        [Reactive] public OwnerProfile OwnerProfile { get; set; }

        [Reactive] public DriverProfile DriverProfile { get; set; }

        /// <summary>
        /// Each image has an on-disk `MediaFile` from a fresh photo and a `Current` server `Image`.
        /// The display pipeline prefers the on-disk file, while the path pipeline prefers the
        /// `Current` image.
        /// </summary>
        [Reactive] public MediaFile OnDiskFrontIdImage { get; set; }

        [Reactive] public Image CurrentFrontIdImage { get; set; }

        [Reactive] public MediaFile OnDiskBackIdImage { get; set; }

        [Reactive] public Image CurrentBackIdImage { get; set; }

        [Reactive] public MediaFile OnDiskPassportImage { get; set; }

        [Reactive] public Image CurrentPassportImage { get; set; }

        /// <summary>
        /// Only ever CarOwner, Driver or null; any other role in the settings maps to null.
        /// </summary>
        [ObservableAsProperty] public UserRole? UserRole { get; }

        [ObservableAsProperty] public bool IsUserAllowedToEdit { get; }

        /// <summary>
        /// True only when both the tracker and its `UserVerificationStatus` are non-null.
        /// </summary>
        [ObservableAsProperty] public bool IsPartOfProcess { get; }

        [ObservableAsProperty] public bool HasReason { get; }

        [ObservableAsProperty] public bool HasComment { get; }

        /// <summary>
        /// The `NationalId` of whichever profile matches the role. It is the single source for the
        /// reason and comment flags, edit permission and prefill.
        /// </summary>
        [ObservableAsProperty] public NationalIdProfile NationalIdProfile { get; }

        [ObservableAsProperty] public ImageSource FrontIdImage { get; }

        [ObservableAsProperty] public ImageSource BackIdImage { get; }

        [ObservableAsProperty] public ImageSource PassportImage { get; }

        /// <summary>
        /// Shows "save and continue" inside the onboarding flow. Outside it, the text depends on
        /// the verification status.
        /// </summary>
        [ObservableAsProperty] public string SaveButtonText { get; }

        #endregion

        #region -- Public commands --

        /// <summary>
        /// These validation commands are expression-bodied, so every read builds a new command
        /// bound to the field's current `ValidatableObject`. That includes the reads made on each
        /// emission of the submit can-execute pipeline.
        /// </summary>
        public Command ValidateIdCommand =>
            new NationalIdValidationCommand<string>(IdNumber, true, AppResource.InvalidNationalId);

        public Command ValidatePassportNumberRequiredCommand =>
            new RequiredValidationCommand<string>(PassportNumber, AppResource.PassportNumberIsRequired);

        public Command ValidateFrontImageRequiredCommand => 
            new RequiredValidationCommand<string>(FrontIdImagePath, AppResource.image);

        public Command ValidateBackImageRequiredCommand =>
            new RequiredValidationCommand<string>(BackIdImagePath, AppResource.image);

        public Command ValidatePassportPhotoImageRequiredCommand => 
            new RequiredValidationCommand<string>(PassportPhotoImagePath, AppResource.image);

        public Command ValidateBirthDateCommand => 
            new RequiredValidationCommand<string>(BirthDateValue, AppResource.dateOfBirth);

        /// <summary>
        /// Opens the camera directly when no front image exists, otherwise opens the preview page
        /// with retake and delete actions.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CaptureFrontIdCommand { get; set; }

        public ReactiveCommand<Unit, Unit> CaptureBackIdCommand { get; set; }

        public ReactiveCommand<Unit, Unit> CapturePassportPhotoCommand { get; set; }

        /// <summary>
        /// Only enabled inside the onboarding flow.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SkipCommand { get; set; }

        /// <summary>
        /// Enabled only while editing is allowed and the fields for the selected identity type pass
        /// validation.
        /// </summary>
        public ReactiveCommand<Unit, Unit> SubmitVerificationCommand { get; set; }

        public ReactiveCommand<Unit, Unit> ChooseCountryCommand { get; set; }

        #endregion

        #region -- Constructor --

        /// <summary>
        /// Order matters here. The `ValidatableObject` instances must exist before any
        /// `WhenAnyValue` reads their `.Value`, and the commands are built last because their
        /// can-execute streams use properties fed by the earlier pipelines.
        /// </summary>
        public VerifyAccountPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IMediaHelper mediaHelper,
            ICountryService countryService,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _popUpService = popUpService;
            _userSettingsManager = userSettingsManager;
            _mediaHelper = mediaHelper;
            _countryService = countryService;
            _identityService = identityService;

            //normal properties initialization
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            IdNumber = new ValidatableObject<string>();
            PassportNumber = new ValidatableObject<string>();
            CountryName = new ValidatableObject<string>();
            FrontIdImagePath = new ValidatableObject<string>();
            BackIdImagePath = new ValidatableObject<string>();
            PassportPhotoImagePath = new ValidatableObject<string>();
            BirthDateValue = new ValidatableObject<string>();
            ExpiryDateValue = new ValidatableObject<string>();

            // The second argument is the enum member name rendered as text through interpolation.
            IdentityTypes = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(AppResource.NationalId, $"{Common.Enums.IdentityTypes.NationalId}"),
                new BaseLookup(AppResource.Passport, $"{Common.Enums.IdentityTypes.Passport}")
            };

            var userSettingsChanged = this.WhenAnyValue(vm => vm.UserSettings);

            var frontImageChanged = this.WhenAnyValue(vm => vm.OnDiskFrontIdImage, vm => vm.CurrentFrontIdImage);
            var backImageChanged =  this.WhenAnyValue(vm => vm.OnDiskBackIdImage, vm => vm.CurrentBackIdImage);
            var passportImageChanged = this.WhenAnyValue(vm => vm.OnDiskPassportImage, vm => vm.CurrentPassportImage);

            // Collapses the tracker and its verification status into one bool that becomes
            // `IsPartOfProcess`.
            var documentTrackerChanged =
                this.WhenAnyValue(vm => vm.UserDocumentStatusTracker,
                        vm => vm.UserDocumentStatusTracker.UserVerificationStatus,
                        (userDocumentStatusTracker, userVerificationStatus) =>
                            userDocumentStatusTracker != null &&
                            userVerificationStatus != null);

            // Shared by the profile selection and the first-name, last-name and birth-date
            // prefills.
            var userProfileChanged =
                this.WhenAnyValue(vm => vm.UserRole,
                    vm => vm.DriverProfile,
                    vm => vm.OwnerProfile);

            // readonly property initialization
            userSettingsChanged
                .Select(userSettings =>
                    userSettings?.UserRole switch
                    {
                        Common.Enums.UserRole.CarOwner => Common.Enums.UserRole.CarOwner,
                        Common.Enums.UserRole.Driver => Common.Enums.UserRole.Driver,
                        Common.Enums.UserRole.Admin => default(UserRole?),
                        Common.Enums.UserRole.CustomerCare => default(UserRole?),
                        _ => default(UserRole?)
                    })
                .ToPropertyEx(this, vm => vm.UserRole);

            // The displayed front image comes first from a freshly taken file, read from its
            // stream, then from the server image through `ImageManager`, and is null when neither
            // exists.
            frontImageChanged
                .Select(tuple => tuple.Item1 == null
                    ? (tuple.Item2 == null
                        ? null
                        : ImageManager.GetImageSource(tuple.Item2))
                    : ImageSource.FromStream(tuple.Item1.GetStream))
                .ToPropertyEx(this, vm => vm.FrontIdImage)
                .DisposeWith(Disposal);

            // The order here is the reverse of the display order: server image code, then URL when
            // the code is blank, then the local path. For example, a `Current` image with a blank
            // code and a set URL yields the URL. With no `Current` image but a file on disk, it
            // yields the file path.
            frontImageChanged
                .Select(tuple =>
                    tuple.Item2 != null
                        ? string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
                            ? string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url
                            : tuple.Item2.ImageCode
                        : tuple.Item1?.Path)
                .Subscribe(s => FrontIdImagePath.Value = s)
                .DisposeWith(Disposal);

            // Same selection as the front image: the on-disk stream first, then the server image,
            // else null.
            backImageChanged
                .Select(tuple => tuple.Item1 == null
                    ? tuple.Item2 == null ? null : ImageManager.GetImageSource(tuple.Item2)
                    : ImageSource.FromStream(tuple.Item1.GetStream))
                .ToPropertyEx(this, vm => vm.BackIdImage)
                .DisposeWith(Disposal);

            // Same precedence as the front path: image code, then URL, then local path.
            backImageChanged
                .Select(tuple =>
                    tuple.Item2 != null
                        ? string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
                            ? string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url
                            : tuple.Item2.ImageCode
                        : tuple.Item1?.Path)
                .Subscribe(s => BackIdImagePath.Value = s)
                .DisposeWith(Disposal);

            // Same selection as the front image, applied to the single passport photo.
            passportImageChanged
                .Select(tuple => tuple.Item1 == null
                    ? tuple.Item2 == null ? null : ImageManager.GetImageSource(tuple.Item2)
                    : ImageSource.FromStream(tuple.Item1.GetStream))
                .ToPropertyEx(this, vm => vm.PassportImage)
                .DisposeWith(Disposal);

            // Same precedence as the front path, written into the passport photo path.
            passportImageChanged
                .Select(tuple =>
                    tuple.Item2 != null
                        ? string.IsNullOrWhiteSpace(tuple.Item2.ImageCode)
                            ? string.IsNullOrWhiteSpace(tuple.Item2.Url) ? null : tuple.Item2.Url
                            : tuple.Item2.ImageCode
                        : tuple.Item1?.Path)
                .Subscribe(s => PassportPhotoImagePath.Value = s)
                .DisposeWith(Disposal);

            // date & birth
            this.WhenAnyValue(vm => vm.SelectedDateOfBirth,
                    selectedDateOfBirth => selectedDateOfBirth?.Ticks > 0
                        ? selectedDateOfBirth.Value.Ticks.ToString()
                        : default)
                .Subscribe(s => BirthDateValue.Value = s)
                .DisposeWith(Disposal);

            // A picked expiry date is rendered in `DateFormat.Submit`, while null or `MinValue`
            // yields null.
            this.WhenAnyValue(vm => vm.SelectedExpiryDate,
                    selectedExpiryDate => selectedExpiryDate?.Ticks > 0
                        ? new DateTimeHandler(selectedExpiryDate.Value, targetFormat: DateFormat.Submit).Value
                        : default)
                .Subscribe(s => ExpiryDateValue.Value = s)
                .DisposeWith(Disposal);

            // control read only properties
            documentTrackerChanged
                .ToPropertyEx(this, vm => vm.IsPartOfProcess)
                .DisposeWith(Disposal);

            // With a known role, only that role's profile is used. With no role, a present driver
            // profile wins even if its `NationalId` is null, and only then is the owner's used.
            // The `_` branch cannot be reached from `UserRole`, which only holds CarOwner, Driver
            // or null.
            userProfileChanged
                .Select(changed =>
                {
                    var (userRole, driverProfile, ownerProfile) = changed;
                    return userRole switch
                    {
                        null => driverProfile != null ? driverProfile.NationalId : ownerProfile?.NationalId,
                        Common.Enums.UserRole.CarOwner => ownerProfile?.NationalId,
                        Common.Enums.UserRole.Driver => driverProfile?.NationalId,
                        _ => null
                    };
                })
                .ToPropertyEx(this, vm => vm.NationalIdProfile)
                .DisposeWith(Disposal);

            // Every change to the ID number runs its validation so the error updates while typing.
            // A valid number then replaces the birth date with the one the helper decodes from the
            // number, unlike the profile prefill, which only fills an empty date.
            this.WhenAnyValue(vm => vm.IdNumber.Value)
                .Subscribe(s =>
                {
                    ValidateIdCommand.TryExecuteCommand();

                    if (!IdNumber.Validate()) return;

                    (int year, int month, int day) = UserDocumentsHelper.GetDateOfBirthFromNationalIdNumber(s);

                    var dateOfBirth = new DateTime(year, month, day);
                    SelectedDateOfBirth = dateOfBirth;
                })
                .DisposeWith(Disposal);

            var nationalIdProfileChanged = this.WhenAnyValue(vm => vm.NationalIdProfile);

            // has reason section
            nationalIdProfileChanged
                .Select(identificationProfile => identificationProfile?.VerificationStatus is 3 &&
                                                 !string.IsNullOrWhiteSpace(identificationProfile.RejectionReason))
                .ToPropertyEx(this, vm => vm.HasReason)
                .DisposeWith(Disposal);

            // has comment section
            nationalIdProfileChanged
                .Select(identificationProfile => identificationProfile?.VerificationStatus is 3 &&
                                                 !string.IsNullOrWhiteSpace(identificationProfile.RejectionComment))
                .ToPropertyEx(this, vm => vm.HasComment)
                .DisposeWith(Disposal);

            // user allowed to edit with handle required value
            nationalIdProfileChanged
                .Select(nationalIdProfile =>
                    (VerificationStatus)(nationalIdProfile?.VerificationStatus ?? 0) switch
                    {
                        VerificationStatus.NotSubmitted => true,
                        VerificationStatus.Submitted => false,
                        VerificationStatus.Verified => false,
                        VerificationStatus.Rejected => true,
                        VerificationStatus.Expired => true,
                        VerificationStatus.Resubmitted => false,
                        _ => false
                    })
                .ToPropertyEx(this, vm => vm.IsUserAllowedToEdit)
                .DisposeWith(Disposal);

            // updating first name
            userProfileChanged
                .Subscribe(changed =>
                {
                    if (!string.IsNullOrWhiteSpace(FirstName.Value)) return;

                    var (userRole, driverProfile, ownerProfile) = changed;
                    FirstName.Value = userRole switch
                    {
                        null => driverProfile?.FirstName ?? ownerProfile?.FirstName,
                        Common.Enums.UserRole.CarOwner => ownerProfile?.FirstName,
                        Common.Enums.UserRole.Driver => driverProfile?.FirstName,
                        _ => null
                    };
                })
                .DisposeWith(Disposal);

            // updating last name
            userProfileChanged
                .Subscribe(changed =>
                {
                    if (!string.IsNullOrWhiteSpace(LastName.Value)) return;

                    var (userRole, driverProfile, ownerProfile) = changed;
                    LastName.Value = userRole switch
                    {
                        null => driverProfile?.LastName ?? ownerProfile?.LastName,
                        Common.Enums.UserRole.CarOwner => ownerProfile?.LastName,
                        Common.Enums.UserRole.Driver => driverProfile?.LastName,
                        _ => null
                    };
                })
                .DisposeWith(Disposal);

            // updating dateOfBitrh
            userProfileChanged
                .Subscribe(changed =>
                {
                    var (userRole, driverProfile, ownerProfile) = changed;
                    SelectedDateOfBirth ??= userRole switch
                    {
                        null => driverProfile == null
                            ? default(DateTime?)
                            : new DateTimeHandler(driverProfile.DateOfBirth, DateFormat.Profile).Date,
                        Common.Enums.UserRole.CarOwner => ownerProfile == null
                            ? default(DateTime?)
                            : new DateTimeHandler(ownerProfile.DateOfBirth, DateFormat.Profile).Date,
                        Common.Enums.UserRole.Driver => driverProfile == null
                            ? default(DateTime?)
                            : new DateTimeHandler(driverProfile.DateOfBirth, DateFormat.Profile).Date,
                        _ => default(DateTime?)
                    };
                })
                .DisposeWith(Disposal);

            // update view with user documents information
            var userDocumentsProfileChanged =
                this.WhenAnyValue(vm => vm.UserSettings, vm => vm.NationalIdProfile);

            // An existing profile decides the type from its `DocumentType`, where unrecognised
            // values give None. Without a profile, the type comes from settings, and then defaults
            // to None.
            var documentTypeChanged = userDocumentsProfileChanged
                .Select(changed =>
                {
                    var (userSettings, nationalIdProfile) = changed;
                    return nationalIdProfile != null
                        ? nationalIdProfile.DocumentType switch
                        {
                            Common.Enums.IdentityTypes.NationalId => NationalIdType.NationalId,
                            Common.Enums.IdentityTypes.Passport => NationalIdType.Passport,
                            _ => NationalIdType.None
                        }
                        : userSettings?.IdentificationDocumentType ?? NationalIdType.None;
                });

            // Without a profile, the settings status is used, falling back to NotSubmitted when
            // settings are also null. With a profile, its numeric status is cast to the enum.
            var verificationStatusChanged = userDocumentsProfileChanged
                .Select(changed =>
                {
                    var (userSettings, nationalIdProfile) = changed;
                    return nationalIdProfile == null
                        ? userSettings?.IdentificationDocumentVerificationStatus ?? VerificationStatus.NotSubmitted
                        : (VerificationStatus)nationalIdProfile.VerificationStatus;
                });

            // update save button text
            this.WhenAnyValue(vm => vm.IsPartOfProcess)
                .CombineLatest(verificationStatusChanged)
                .Select(changed =>
                {
                    var (isPartOfProcess, verificationStatus) = changed;
                    return isPartOfProcess
                        ? AppResource.saveAndContinue
                        : verificationStatus switch
                        {
                            VerificationStatus.NotSubmitted => AppResource.submit,
                            VerificationStatus.Submitted => AppResource.submit,
                            VerificationStatus.Verified => AppResource.submit,
                            VerificationStatus.Rejected => AppResource.reSubmit,
                            VerificationStatus.Expired => AppResource.reSubmit,
                            VerificationStatus.Resubmitted => AppResource.submit,
                            _ => AppResource.submit
                        };
                })
                .ToPropertyEx(this, vm => vm.SaveButtonText)
                .DisposeWith(Disposal);

            // Prefills the form from the profile. Each target is written only while it is still
            // blank, null or -1, so the first useful emission wins and later user input is kept.
            // The profile's single `NationalNumber` and `FrontImage` go to the national-ID fields
            // or the passport fields depending on the type.
            documentTypeChanged
                .CombineLatest(nationalIdProfileChanged)
                .Subscribe(changed =>
                {
                    var (documentType, nationalIdProfile) = changed;

                    // Writing the ID number here also fires the ID-number subscription, which may
                    // replace the birth date.
                    if (string.IsNullOrWhiteSpace(IdNumber.Value))
                    {
                        IdNumber.Value = documentType switch
                        {
                            NationalIdType.None => null,
                            NationalIdType.Passport => null,
                            NationalIdType.NationalId => nationalIdProfile?.NationalNumber,
                            _ => null
                        };
                    }

                    if (SelectedExpiryDate is null)
                    {
                        // The profile's expiry text is read in `DateFormat.Server`; a blank value
                        // leaves the date null.
                        SelectedExpiryDate = documentType switch
                        {
                            NationalIdType.None => default(DateTime?),
                            NationalIdType.Passport or NationalIdType.NationalId =>
                                string.IsNullOrWhiteSpace(nationalIdProfile?.ExpiryDate)
                                    ? default(DateTime?)
                                    : new DateTimeHandler(nationalIdProfile.ExpiryDate,
                                        sourceFormat: DateFormat.Server,
                                        destinationFormat: DateFormat.Submit).Date,
                            _ => default(DateTime?)
                        };
                    }

                    if (string.IsNullOrWhiteSpace(PassportNumber.Value))
                    {
                        PassportNumber.Value = documentType switch
                        {
                            NationalIdType.None => null,
                            NationalIdType.Passport => nationalIdProfile?.NationalNumber,
                            NationalIdType.NationalId => null,
                            _ => null
                        };
                    }

                    // For a national ID, the profile's front and back images become the current
                    // server images. The image pipelines then fill the displayed image and the
                    // validated path.
                    CurrentFrontIdImage ??= documentType switch
                    {
                        NationalIdType.None => null,
                        NationalIdType.Passport => null,
                        NationalIdType.NationalId => nationalIdProfile?.FrontImage,
                        _ => null
                    };

                    CurrentBackIdImage ??= documentType switch
                    {
                        NationalIdType.None => null,
                        NationalIdType.Passport => null,
                        NationalIdType.NationalId => nationalIdProfile?.BackImage,
                        _ => null
                    };

                    // A passport stores its photo in the profile's `FrontImage` slot.
                    CurrentPassportImage ??= documentType switch
                    {
                        NationalIdType.None => null,
                        NationalIdType.Passport => nationalIdProfile?.FrontImage,
                        NationalIdType.NationalId => null,
                        _ => null
                    };

                    // None keeps -1, so a later emission with a known type can still choose the
                    // tab.
                    if (SelectedIdentityTypeIndex == -1)
                    {
                        SelectedIdentityTypeIndex = documentType switch
                        {
                            NationalIdType.None => -1,
                            NationalIdType.Passport => 1,
                            NationalIdType.NationalId => 0,
                            _ => 0
                        };
                    }
                })
                .DisposeWith(Disposal);

            // exceptions
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // commands
            CaptureFrontIdCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureFrontIdCommand, NoCommandsIsExecuting, Exceptions);

            CaptureBackIdCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureBackIdCommand, NoCommandsIsExecuting, Exceptions);

            CapturePassportPhotoCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCapturePassportPhotoCommand,
                NoCommandsIsExecuting, Exceptions);

            // Skip is gated on both `NoCommandsIsExecuting` and `IsPartOfProcess` through
            // `CanExecuteCombiner`.
            var skipCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.IsPartOfProcess))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand, skipCanExecute, Exceptions);

            // Runs the validation commands as a side effect, so error messages appear while the
            // user types. The seven discarded values are listed only so that any field change
            // re-evaluates the result. Index 0 checks the national ID fields and index 1 checks
            // the passport fields.
            var submitCanExecute = NoCommandsIsExecuting.CombineLatest(
                    this.WhenAnyValue(
                        vm => vm.IsUserAllowedToEdit,
                        vm => vm.SelectedIdentityTypeIndex,
                        vm => vm.IdNumber.Value,
                        vm => vm.PassportNumber.Value,
                        vm => vm.FrontIdImagePath.Value,
                        vm => vm.BackIdImagePath.Value,
                        vm => vm.PassportPhotoImagePath.Value,
                        vm => vm.BirthDateValue.Value,
                        vm => vm.Country,
                        (isUserAllowedToEdit, selectedIdentityTypeIndex, _, _, _, _, _, _, _) =>
                        {
                            // View-only statuses return before any validation command runs, so no
                            // error messages appear on a locked form.
                            if (!isUserAllowedToEdit) return false;

                            switch (selectedIdentityTypeIndex)
                            {
                                // National
                                case 0:
                                    // Checks short-circuit in order. Once a field fails, the
                                    // commands for later fields are not run on that emission, so
                                    // their errors show only after earlier fields pass.
                                    ValidateIdCommand.TryExecuteCommand();
                                    if (!IdNumber.Validate()) return false;

                                    ValidateFrontImageRequiredCommand.TryExecuteCommand();
                                    if (!FrontIdImagePath.Validate()) return false;

                                    ValidateBackImageRequiredCommand.TryExecuteCommand();
                                    if (!BackIdImagePath.Validate()) return false;

                                    if (!ExpiryDateValue.Validate()) return false;

                                    break;

                                // Passport
                                case 1:
                                    ValidatePassportNumberRequiredCommand.TryExecuteCommand();
                                    if (!PassportNumber.Validate()) return false;

                                    ValidatePassportPhotoImageRequiredCommand.TryExecuteCommand();
                                    if (!PassportPhotoImagePath.Validate()) return false;

                                    ValidateBirthDateCommand.TryExecuteCommand();
                                    if (!BirthDateValue.Validate()) return false;

                                    if (!ExpiryDateValue.Validate()) return false;

                                    // Only passports need a country; national-ID submission sends
                                    // a fixed country code instead.
                                    if (Country is null) return false;

                                    break;
                            }

                            return true;
                        }))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            SubmitVerificationCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitVerificationCommand, submitCanExecute, Exceptions);

            // check if user is only viewing or allowed to edit
            var chooseCountryCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.IsUserAllowedToEdit))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ChooseCountryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChooseCountryCommand,
                chooseCountryCanExecute, Exceptions);

            // Ties the base class's busy state to whether any registered command is running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // commands which needs to be executing one at a time
            RegisterNonParallelCommands(CaptureFrontIdCommand.IsExecuting,
                CaptureBackIdCommand.IsExecuting,
                CapturePassportPhotoCommand.IsExecuting,
                SkipCommand.IsExecuting,
                SubmitVerificationCommand.IsExecuting,
                ChooseCountryCommand.IsExecuting);
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Runs when the page is first navigated to. It loads everything the constructor's
        /// pipelines react to, and the country request starts first so it runs alongside the
        /// settings and profile calls.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The key must match the one used when navigating here; the same key is used to pass
            // the tracker onward.
            if (parameters.TryGetValue("UserDocumentStatusTracker", out UserDocumentStatusTracker tracker))
            {
                UserDocumentStatusTracker = tracker;
                // Marks the identity step as the active step of the onboarding flow.
                UserDocumentStatusTracker.IdentificationDocumentActionStatus = ActionStatus.Current;
            }

            var allCountriesTask = _countryService.GetAllCountries();

            // Assigning settings drives `UserRole`, the document type and the verification-status
            // streams.
            UserSettings = await _userSettingsManager.GetSettings();

            // A profile is fetched when the role list contains the role or the derived `UserRole`
            // equals it, so a user with both roles gets both profiles.
            if (UserSettings.UserRoles.Contains(Common.Enums.UserRole.CarOwner) || UserRole == Common.Enums.UserRole.CarOwner)
            {
                var ownerProfileResponse = await _identityService.GetOwnerProfile(UserSettings.UserId);
                // Assigning a profile re-evaluates `NationalIdProfile` and the name, birth-date
                // and document prefills.
                OwnerProfile = ownerProfileResponse.Data;
            }

            if (UserSettings.UserRoles.Contains(Common.Enums.UserRole.Driver) || UserRole == Common.Enums.UserRole.Driver)
            {
                var driverProfileResponse = await _identityService.GetDriverProfile(UserSettings.UserId);
                DriverProfile = driverProfileResponse.Data;
            }

            var allCountriesResponse = await allCountriesTask;

            // Matches the settings country code case-insensitively. With no match the method
            // returns early, leaving `Country` null until the user picks one.
            var userCountry = allCountriesResponse.Data.AllCountries.FirstOrDefault(country =>
                string.Equals(country.CountryCode, UserSettings.CountryCode,
                    StringComparison.OrdinalIgnoreCase));

            if (userCountry == null) return;
            Country = userCountry;
            CountryName.Value = Country.Name;
        }

        /// <summary>
        /// On a back navigation out of the onboarding flow, the step's action status is reset to
        /// None. This undoes the Current mark set in `InitializeAsync`. `IsPartOfProcess` being
        /// true means the tracker is non-null here.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (parameters.GetNavigationMode() != NavigationMode.Back || !IsPartOfProcess) return;

            UserDocumentStatusTracker.IdentificationDocumentActionStatus = ActionStatus.None;
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Records a skip analytics event with a sanitised user id, marks the step as Skipped, then
        /// routes in the same order as a completed submit: licence first, then payment, then the
        /// thank-you page.
        /// </summary>
        private async Task ExecuteSkipCommand()
        {
            var userSettings = await _userSettingsManager.GetSettings();
            Analytics.Client.Track(userSettings.GetSanitizedUserSettingsSegmentId(), "Skipped NationalId", Common.Settings.Settings.SegmentContext);

            UserDocumentStatusTracker.IdentificationDocumentActionStatus = ActionStatus.Skipped;

            // if still need to upload driver's license route to license screen
            if (UserDocumentStatusTracker.UserVerificationStatus.IsDriversLicenseRequired)
            {
                await NavigationService.NavigateAsync("Identity_DrivingLicense",
                    new NavigationParameters
                    {
                        {
                            "UserDocumentStatusTracker", UserDocumentStatusTracker
                        }
                    });
            }
            // else if still need to pay the Egp sign fees route to payment screen
            else if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
            {
                await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod",
                    new NavigationParameters
                    {
                        {
                            "UserDocumentStatusTracker", UserDocumentStatusTracker
                        }
                    });
            }
            // if everything is done return to thank you page
            else
            {
                await NavigationService.NavigateAsync("Identity_VerificationThankYou",
                    new NavigationParameters
                    {
                        {
                            "UserDocumentStatusTracker", UserDocumentStatusTracker
                        }
                    });
            }
        }

        /// <summary>
        /// If no front image is shown yet, the camera opens directly through the retake action.
        /// Otherwise the preview page opens and receives the retake and delete actions to call
        /// later.
        /// </summary>
        private async Task ExecuteCaptureFrontIdCommand()
        {
            var imagePreview = new ImagePreview
            {
                Image = FrontIdImage,
                Stream = OnDiskFrontIdImage,
                EnableEdit = true,
                EnableDownload = true,
                CanDelete = true
            };

            // A cancelled or failed capture returns null and leaves the existing image untouched.
            // On success, setting both sources makes the pipelines rebuild `FrontIdImage` and
            // `FrontIdImagePath`, and the preview is pointed at the new source.
            imagePreview.RetakeAction = async () =>
            {
                var imageMediaFile = await _mediaHelper.TakePhotoAsync("FrontId");

                if (imageMediaFile?.MediaFile is null) return null;

                CurrentFrontIdImage = imageMediaFile.Image;
                OnDiskFrontIdImage = imageMediaFile.MediaFile;

                imagePreview.Image = FrontIdImage;

                return FrontIdImage;
            };

            // Removes the uploaded image on the server only when it has a code. Clearing both
            // sources makes the display and path pipelines emit null, so the front image is
            // required again.
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentFrontIdImage?.ImageCode))
                    _mediaHelper.DeleteImageAsync(CurrentFrontIdImage.ImageCode);

                CurrentFrontIdImage = null;
                OnDiskFrontIdImage = null;

                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                // `RetakeAction` was assigned just above, so the null fallback never applies here.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters
                    {
                        {
                            "ImagePreview", imagePreview
                        }
                    });
        }

        /// <summary>
        /// Same flow as the front ID capture, using the back-image sources and the "BackId" photo
        /// name.
        /// </summary>
        private async Task ExecuteCaptureBackIdCommand()
        {
            var imagePreview = new ImagePreview
            {
                Image = BackIdImage,
                Stream = OnDiskBackIdImage,
                EnableEdit = true,
                EnableDownload = true,
                CanDelete = true
            };

            // Success replaces both back-image sources, which refreshes the displayed image and
            // the validated path.
            imagePreview.RetakeAction = async () =>
            {
                var imageMediaFile = await _mediaHelper.TakePhotoAsync("BackId");

                if (imageMediaFile?.MediaFile is null) return null;

                CurrentBackIdImage = imageMediaFile.Image;
                OnDiskBackIdImage = imageMediaFile.MediaFile;

                imagePreview.Image = BackIdImage;

                return BackIdImage;
            };

            // Deletes the server copy when a code exists, then clears both back-image sources.
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentBackIdImage?.ImageCode))
                    _mediaHelper.DeleteImageAsync(CurrentBackIdImage.ImageCode);

                CurrentBackIdImage = null;
                OnDiskBackIdImage = null;

                imagePreview.Image = BackIdImage;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters
                    {
                        {
                            "ImagePreview", imagePreview
                        }
                    });
        }

        /// <summary>
        /// Same flow as the ID captures, applied to the single passport photo.
        /// </summary>
        private async Task ExecuteCapturePassportPhotoCommand()
        {
            var imagePreview = new ImagePreview
            {
                Image = PassportImage,
                Stream = OnDiskPassportImage,
                EnableEdit = true,
                EnableDownload = true,
                CanDelete = true
            };

            // Success replaces both passport sources, refreshing the displayed photo and the
            // validated path.
            imagePreview.RetakeAction = async () =>
            {
                var imageMediaFile = await _mediaHelper.TakePhotoAsync("PassportPhoto");

                if (imageMediaFile?.MediaFile is null) return null;

                CurrentPassportImage = imageMediaFile.Image;
                OnDiskPassportImage = imageMediaFile.MediaFile;

                imagePreview.Image = PassportImage;

                return PassportImage;
            };

            // Deletes the server copy when a code exists and clears the passport sources, so the
            // photo is required again.
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentPassportImage?.ImageCode))
                    _mediaHelper.DeleteImageAsync(CurrentPassportImage.ImageCode);

                CurrentPassportImage = null;
                OnDiskPassportImage = null;

                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters
                    {
                        {
                            "ImagePreview", imagePreview
                        }
                    });
        }

        /// <summary>
        /// Builds the update from the selected tab, submits it, and records the new status in the
        /// stored settings. It then either shows a confirmation and goes back, or continues the
        /// onboarding flow. `SelectedDateOfBirth` must already be set.
        /// </summary>
        private async Task ExecuteSubmitVerificationCommand()
        {
            var userSettings = await _userSettingsManager.GetSettings();

            var identificationInfo = new UpdateNationalId();

            switch (SelectedIdentityTypeIndex)
            {
                // NationalCard
                case 0:
                    // National IDs send a fixed country code, and only server image codes, never
                    // local paths.
                    identificationInfo.Type = "NationalCard";
                    identificationInfo.CountryCode = "EGY";
                    identificationInfo.NationalNumber = IdNumber.Value;
                    identificationInfo.FrontImage = CurrentFrontIdImage?.ImageCode;
                    identificationInfo.BackImage = CurrentBackIdImage?.ImageCode;

                    break;

                // Passport
                case 1:
                    identificationInfo.Type = "Passport";
                    // `Country` is non-null here because passport submission is disabled without
                    // it.
                    identificationInfo.CountryCode = Country.CountryCode;
                    identificationInfo.NationalNumber = PassportNumber.Value;
                    identificationInfo.FrontImage = CurrentPassportImage?.ImageCode;
                    identificationInfo.BackImage = null;

                    break;
            }

            // Names are lower-cased and then title-cased in the default thread culture, or the
            // current culture when none is set; for example, "mARY ann" becomes "Mary Ann". Blank
            // names are sent as null.
            identificationInfo.FirstName = string.IsNullOrWhiteSpace(FirstName.Value) ? null :
                (CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture)
                    .TextInfo.ToTitleCase(FirstName.Value.ToLower());
            identificationInfo.LastName = string.IsNullOrWhiteSpace(LastName.Value) ? null :
                (CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture)
                    .TextInfo.ToTitleCase(LastName.Value.ToLower());

            // The stored expiry text is already in Submit format, so it is parsed and re-emitted
            // in that same format.
            identificationInfo.ExpiryDate = string.IsNullOrWhiteSpace(ExpiryDateValue.Value)
                ? null
                : new DateTimeHandler(ExpiryDateValue.Value, sourceFormat: DateFormat.Submit, destinationFormat: DateFormat.Submit)
                    .Value;

            identificationInfo.DateOfBirth = new DateTimeHandler(SelectedDateOfBirth!.Value, targetFormat: DateFormat.Submit).Value;

            await _identityService.UpdateNationalId(identificationInfo);

            userSettings.IsIdentificationSubmitted = true;
            userSettings.IsIdentificationVerified = false;
            // A previous profile status of 3 or 4 is recorded as Resubmitted. No profile, or any
            // other status, is recorded as Submitted.
            userSettings.IdentificationDocumentVerificationStatus =
                NationalIdProfile is not null
                    ? NationalIdProfile.VerificationStatus is 3 or 4
                        ? VerificationStatus.Resubmitted
                        : VerificationStatus.Submitted
                    : VerificationStatus.Submitted;

            await _userSettingsManager.UpdateProfile(userSettings);

            // Outside the onboarding flow, the user sees a confirmation and returns to the
            // previous page.
            if (!IsPartOfProcess)
            {
                await _pageDialogService.DisplayAlertAsync(null, AppResource.dataHasBeenUpdated, Core.FE.XAM.Resources.AppResource.ok);
                await NavigationService.GoBackAsync();
            }
            else
            {
                // Inside the flow, the step is marked Completed before routing to the next
                // outstanding step.
                UserDocumentStatusTracker.IdentificationDocumentActionStatus = ActionStatus.Completed;

                // if still need to upload driver's license route to license screen
                if (UserDocumentStatusTracker.UserVerificationStatus.IsDriversLicenseRequired)
                {
                    await NavigationService.NavigateAsync("Identity_DrivingLicense",
                        new NavigationParameters
                        {
                            {
                                "UserDocumentStatusTracker", UserDocumentStatusTracker
                            }
                        });
                }
                // else if still need to pay the Egp sign fees route to payment screen
                else if (UserDocumentStatusTracker.UserVerificationStatus.IsPaymentRequired)
                {
                    await NavigationService.NavigateAsync("Payment_PreferredPaymentMethod",
                        new NavigationParameters
                        {
                            {
                                "UserDocumentStatusTracker", UserDocumentStatusTracker
                            }
                        });
                }
                // if everything is done return to thank you page
                else
                {
                    await NavigationService.NavigateAsync("Identity_VerificationThankYou",
                        new NavigationParameters
                        {
                            {
                                "UserDocumentStatusTracker", UserDocumentStatusTracker
                            }
                        });
                }
            }
        }

        /// <summary>
        /// A dismissed pop-up returns null and keeps the current country. A choice updates both the
        /// country used for submission and the displayed name.
        /// </summary>
        private async Task ExecuteChooseCountryCommand()
        {
            var result =
                await _popUpService.ShowResultPopUpAsync<UserCountry>(
                    "Identity_SelectCountryPopUp");

            if (result == null) return;

            Country = result;

            CountryName.Value = Country.Name;
        }

        #endregion
    }
}
