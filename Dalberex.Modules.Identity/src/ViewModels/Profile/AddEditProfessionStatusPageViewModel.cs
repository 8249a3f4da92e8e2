/*
 * Backs a page where the user picks a profession status (student, employed or unemployed) and
 * fills in the matching details and proof document. The constructor turns the selected list index
 * into visibility, presence and error flags through reactive pipelines, and the error flags decide
 * whether submitting is allowed. InitializeAsync reads stored user settings and maps the saved
 * status onto the index and its fields. Submitting first sends an update request built from the
 * page and the stored settings to the identity service, then writes the choice back into user
 * settings and navigates back. Uploading picks a file and stores it in the study pair or the job
 * pair, chosen by the command argument.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class AddEditProfessionStatusPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Read by submit, request building and InitializeAsync, and each of them fetches fresh
        /// settings rather than caching them.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IMediaHelper _mediaHelper;
        private readonly IIdentityService _identityService;

        /// <summary>
        /// Position in EmploymentStatusTypes: 0 student, 1 employed, 2 unemployed, and -1 when
        /// nothing is chosen. Every derived flag and every switch in this class compares against
        /// these literal numbers.
        /// </summary>
        [Reactive] public int SelectedEmploymentStatusTypeIndex { get; set; }

        /// <summary>
        /// The order of these entries defines what each index means, so reordering them changes the
        /// meaning of every index check in the class.
        /// </summary>
        [Reactive] public ObservableCollection<BaseLookup> EmploymentStatusTypes { get; set; }


        [Reactive] public string WhereStudying { get; set; }

        /// <summary>
        /// A document picked during this visit; it stays null when the document came from stored
        /// settings.
        /// </summary>
        [Reactive] public MediaFile OnDiskStudyDocumentImage { get; set; }

        /// <summary>
        /// Identifies the study document by ImageCode, which is what gets sent and saved. It is
        /// filled either by an upload or from the stored document code.
        /// </summary>
        [Reactive] public Image CurrentStudyDocumentImage { get; set; }

        [Reactive] public string Company { get; set; }

        [Reactive] public string JobTitle { get; set; }

        [Reactive] public MediaFile OnDiskEmploymentDocumentImage { get; set; }

        [Reactive] public Image CurrentEmploymentDocumentImage { get; set; }


        [ObservableAsProperty] public bool IsSelectProfessionVisible { get; }

        [ObservableAsProperty] public bool IsUploadVisible { get; }

        [ObservableAsProperty] public bool IsStudentDocumentPresent { get; }

        [ObservableAsProperty] public bool IsEmploymentDocumentPresent { get; }

        [ObservableAsProperty] public bool IsStudyInstituteErrorVisible { get; }

        [ObservableAsProperty] public bool IsCompanyErrorVisible { get; }

        [ObservableAsProperty] public bool IsJobTitleErrorVisible { get; }

        [ObservableAsProperty] public bool IsDocumentErrorVisible { get; }

        [ObservableAsProperty] public bool IsStudyVisible { get; }

        [ObservableAsProperty] public bool IsJobVisible { get; }


        public ReactiveCommand<Unit, Unit> SubmitProfessionCommand { get; }

        public ReactiveCommand<string, Unit> UploadFileCommand { get; }

        /// <summary>
        /// exceptionHandler is not stored; it is only subscribed to Exceptions, so command failures
        /// reach it for as long as Disposal keeps the subscription.
        /// </summary>
        public AddEditProfessionStatusPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IMediaHelper mediaHelper,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _mediaHelper = mediaHelper;
            _identityService = identityService;

            EmploymentStatusTypes = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(AppResource.student, ProfessionStatusType.Student.ToString()),
                new BaseLookup(AppResource.employed, ProfessionStatusType.Employed.ToString()),
                new BaseLookup(AppResource.unemployed, ProfessionStatusType.UnEmployed.ToString())
            };

            // Starts with nothing selected, so the page opens showing the profession picker until
            // InitializeAsync loads a saved status.
            SelectedEmploymentStatusTypeIndex = -1;

#region Command Configuration

            // WhenAnyValue emits the current value on subscription, so each CombineLatest below
            // produces a value as soon as it is built rather than waiting for the first change.
            IObservable<int> selectedEmploymentStatusTypeIndex =
                    this.WhenAnyValue(vm => vm.SelectedEmploymentStatusTypeIndex);

            IObservable<string> whereStudying =
                    this.WhenAnyValue(vm => vm.WhereStudying);

            IObservable<string> jobTitle =
                    this.WhenAnyValue(vm => vm.JobTitle);

            IObservable<string> company =
                    this.WhenAnyValue(vm => vm.Company);

            IObservable<MediaFile> onDiskStudyDocumentImage =
                    this.WhenAnyValue(vm => vm.OnDiskStudyDocumentImage);

            IObservable<Image> currentStudyDocumentImage =
                    this.WhenAnyValue(vm => vm.CurrentStudyDocumentImage);

            IObservable<MediaFile> onDiskEmploymentDocumentImage =
                    this.WhenAnyValue(vm => vm.OnDiskEmploymentDocumentImage);

            IObservable<Image> currentEmploymentDocumentImage =
                    this.WhenAnyValue(vm => vm.CurrentEmploymentDocumentImage);


            // These four flags show exactly one section for each index: -1 shows the picker, 0 the
            // study fields, 1 the job fields, and 0 or 1 the upload area. Index 2 shows none of
            // the sections.
            selectedEmploymentStatusTypeIndex
                .Select(selectedEmploymentStatusTypeIndex => selectedEmploymentStatusTypeIndex == -1)
                .ToPropertyEx(this, vm => vm.IsSelectProfessionVisible)
                .DisposeWith(Disposal);

            selectedEmploymentStatusTypeIndex
                .Select(selectedEmploymentStatusTypeIndex => selectedEmploymentStatusTypeIndex == 0)
                .ToPropertyEx(this, vm => vm.IsStudyVisible)
                .DisposeWith(Disposal);

            selectedEmploymentStatusTypeIndex
                .Select(selectedEmploymentStatusTypeIndex => selectedEmploymentStatusTypeIndex == 1)
                .ToPropertyEx(this, vm => vm.IsJobVisible)
                .DisposeWith(Disposal);

            selectedEmploymentStatusTypeIndex
                .Select(selectedEmploymentStatusTypeIndex => selectedEmploymentStatusTypeIndex is 0 or 1)
                .ToPropertyEx(this, vm => vm.IsUploadVisible)
                .DisposeWith(Disposal);

            // The required-field errors only apply to the section in use. For example, index 1
            // with an empty WhereStudying gives false, while index 0 with WhereStudying "  " gives
            // true because whitespace counts as empty.
            selectedEmploymentStatusTypeIndex
                .CombineLatest(whereStudying)
                .Select(changed =>
                {
                    (int selectedIndex, string whereStudyingValue) = changed;
                    return selectedIndex == 0 && string.IsNullOrWhiteSpace(whereStudyingValue);
                })
                .ToPropertyEx(this, vm => vm.IsStudyInstituteErrorVisible)
                .DisposeWith(Disposal);

            selectedEmploymentStatusTypeIndex
                .CombineLatest(jobTitle)
                .Select(changed =>
                {
                    (int selectedIndex, string jobTitleValue) = changed;
                    return selectedIndex == 1 && string.IsNullOrWhiteSpace(jobTitleValue);
                })
                .ToPropertyEx(this, vm => vm.IsJobTitleErrorVisible)
                .DisposeWith(Disposal);

            selectedEmploymentStatusTypeIndex
                .CombineLatest(company)
                .Select(changed =>
                {
                    (int selectedIndex, string companyValue) = changed;
                    return selectedIndex == 1 && string.IsNullOrWhiteSpace(companyValue);
                })
                .ToPropertyEx(this, vm => vm.IsCompanyErrorVisible)
                .DisposeWith(Disposal);

            // && binds tighter than ||, so this reads as (student and no study document) or
            // (employed and no employment document). A document is missing when nothing was picked
            // this visit and the current Image is null or its IsValid is not true. With index 2 or
            // -1 the result is always false.
            selectedEmploymentStatusTypeIndex
                .CombineLatest(onDiskStudyDocumentImage, currentStudyDocumentImage, onDiskEmploymentDocumentImage, currentEmploymentDocumentImage)
                .Select(changed =>
                {
                    (int intChanged, var onDiskStudyDocumentImageChanged,
                        var currentStudyDocumentImageChanged,
                        var onDiskEmploymentDocumentImageChanged,
                        var currentEmploymentDocumentImageChanged) = changed;

                    return intChanged == 0 && onDiskStudyDocumentImageChanged == null &&
                           (currentStudyDocumentImageChanged is not { IsValid: true }) ||
                           intChanged == 1 && onDiskEmploymentDocumentImageChanged == null &&
                           currentEmploymentDocumentImageChanged is not { IsValid: true };
                })
                .ToPropertyEx(this, vm => vm.IsDocumentErrorVisible)
                .DisposeWith(Disposal);

            // Presence only checks for non-null values and not IsValid. A stored Image created in
            // InitializeAsync therefore counts as present even though the error flag above also
            // looks at IsValid.
            onDiskStudyDocumentImage
                .CombineLatest(currentStudyDocumentImage)
                .Select(changed =>
                {
                    (var onDiskStudyDocumentImageChanged, var currentStudyDocumentImageChanged) = changed;

                    return onDiskStudyDocumentImageChanged != null || currentStudyDocumentImageChanged != null;
                })
                .ToPropertyEx(this, vm => vm.IsStudentDocumentPresent)
                .DisposeWith(Disposal);

            onDiskEmploymentDocumentImage
                .CombineLatest(currentEmploymentDocumentImage)
                .Select(changed =>
                {
                    (var onDiskEmploymentDocumentImageChanged,
                        var currentEmploymentDocumentImageChanged) = changed;

                    return onDiskEmploymentDocumentImageChanged != null ||
                           currentEmploymentDocumentImageChanged != null;
                })
                .ToPropertyEx(this, vm => vm.IsEmploymentDocumentPresent)
                .DisposeWith(Disposal);

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Submit is allowed only when all four error flags are false, combined with
            // NoCommandsIsExecuting through ReactiveHelpers.CanExecuteCombiner. Because every
            // error flag is false for indexes 2 and -1, neither of those indexes blocks submission
            // through this check.
            IObservable<bool> addProfessionStatusCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.IsStudyInstituteErrorVisible,
                        vm => vm.IsJobTitleErrorVisible,
                        vm => vm.IsCompanyErrorVisible,
                        vm => vm.IsDocumentErrorVisible)
                    .Select(changed =>
                    {
                        (var isStudyInstituteErrorVisibleChanged, var isJobTitleErrorVisibleChanged,
                            var isCompanyErrorErrorVisibleChanged,
                            var isDocumentErrorVisibleChanged) = changed;

                        return !isStudyInstituteErrorVisibleChanged
                               && !isJobTitleErrorVisibleChanged
                               && !isCompanyErrorErrorVisibleChanged
                               && !isDocumentErrorVisibleChanged;
                    })).Select(ReactiveHelpers.CanExecuteCombiner);

            SubmitProfessionCommand = ReactiveHelpers
                        .CreateCommandFromTask(ExecuteSubmitProfessionCommand,
                                addProfessionStatusCanExecute,
                                Exceptions);

            // The argument selects the target pair ("Study" or "Job"). Its can-execute stream is
            // only NoCommandsIsExecuting, so uploading does not depend on the error flags.
            UploadFileCommand = ReactiveHelpers
                        .CreateCommandFromTask<string>(ExecuteUploadFileCommand,
                                NoCommandsIsExecuting,
                                Exceptions);
#endregion

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Both commands' IsExecuting streams are registered together, and
            // NoCommandsIsExecuting also drives IsBusy through the call above.
            RegisterNonParallelCommands(SubmitProfessionCommand.IsExecuting,
                UploadFileCommand.IsExecuting

            );
        }

        #region Execution

        /// <summary>
        /// The server update runs before the local settings are changed. If UpdateExtraInfo throws,
        /// the settings are not touched, no navigation happens, and the error goes to Exceptions.
        /// </summary>
        private async Task ExecuteSubmitProfessionCommand()
        {
            await _identityService.UpdateExtraInfo(await CreateRequestForSaveInfo());

            UserSettings userSettings = await _userSettingsManager.GetSettings();
            // The cast turns the list index straight into the enum value, so the enum's numeric
            // values must line up with the EmploymentStatusTypes order for the saved status to
            // match the picked entry.
            userSettings.ProfessionStatus = (ProfessionStatusType)SelectedEmploymentStatusTypeIndex;
            // Only the fields of the chosen status are kept and the others are nulled, so
            // switching from employed to student clears the job title, company and HR letter from
            // settings. Any other index leaves the detail fields as they were.
            switch (SelectedEmploymentStatusTypeIndex)
            {
                case 0:
                    userSettings.StudentInstitute = WhereStudying;
                    // Reaching this line relies on the study image being set, which the document
                    // error check enforces for index 0 unless only an on-disk file is present.
                    userSettings.ProofOfStudyDocument = CurrentStudyDocumentImage.ImageCode;
                    userSettings.EmploymentJobTitle = null;
                    userSettings.EmploymentCompany = null;
                    userSettings.EmploymentHrLetter = null;
                    break;
                case 1:
                    userSettings.StudentInstitute = null;
                    userSettings.ProofOfStudyDocument = null;
                    userSettings.EmploymentJobTitle = JobTitle;
                    userSettings.EmploymentCompany = Company;
                    userSettings.EmploymentHrLetter = CurrentEmploymentDocumentImage.ImageCode;
                    break;
                case 2:
                    userSettings.StudentInstitute = null;
                    userSettings.ProofOfStudyDocument = null;
                    userSettings.EmploymentJobTitle = null;
                    userSettings.EmploymentCompany = null;
                    userSettings.EmploymentHrLetter = null;
                    break;
            }

            await _userSettingsManager.UpdateProfile(userSettings);
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// MediaPickerAsync returning null, which is treated here as no file chosen, leaves the
        /// page untouched.
        /// </summary>
        private async Task ExecuteUploadFileCommand(string arg)
        {
            ImageMediaFile result =
                    await _mediaHelper.MediaPickerAsync(string.Empty, AzureCloudStorageContainer.Documents);

            if (result == null)
                return;

            // An argument other than "Study" or "Job" is ignored silently, and the picked file is
            // dropped.
            switch (arg)
            {
                case "Study":
                    // Both members of the pair are set together. This makes the presence flag true
                    // and, when the Image is valid, clears the document error.
                    OnDiskStudyDocumentImage = result.MediaFile;
                    CurrentStudyDocumentImage = result.Image;
                    break;

                case "Job":
                    OnDiskEmploymentDocumentImage = result.MediaFile;
                    CurrentEmploymentDocumentImage = result.Image;
                    break;
            }
        }

        /// <summary>
        /// Builds the server request by combining the page with stored settings. Fields for the
        /// chosen status come from the page, while fields for the other category fall back to the
        /// stored values instead of being cleared. For example, a stored employee who switches to
        /// student still sends the stored job title here.
        /// </summary>
        private async Task<UpdateExtraInfoModel> CreateRequestForSaveInfo()
        {
            UserSettings userSettings = await _userSettingsManager.GetSettings();

            var isStudent = SelectedEmploymentStatusTypeIndex == 0;
            var isWorking = SelectedEmploymentStatusTypeIndex == 1;

            string studentInstitute = isStudent
                ? WhereStudying
                : userSettings.StudentInstitute;

            string proofOfStudyDocument = isStudent
                ? CurrentStudyDocumentImage.ImageCode
                : userSettings.ProofOfStudyDocument;

            string jobTitle = isWorking ? JobTitle : userSettings.EmploymentJobTitle;

            string company = isWorking ? Company : userSettings.EmploymentCompany;

            string employmentHrLetter = isWorking
                ? CurrentEmploymentDocumentImage.ImageCode
                : userSettings.EmploymentHrLetter;

            var model = new UpdateExtraInfoModel
            {
                MaritalStatus = (int?)(userSettings.MaritalStatus ?? MaritalStatusType.NotMentioned),
                ProfessionStatus = SelectedEmploymentStatusTypeIndex,
                StudentInstitute = studentInstitute,
                ProofOfStudyDocument = proofOfStudyDocument,
                EmploymentJobTitle = jobTitle,
                EmploymentCompany = company,
                EmploymentHrLetter = employmentHrLetter
            };

            // A social profile is added only when its user id is non-empty. The URL is copied as
            // stored, even if it is empty.
            if (!string.IsNullOrEmpty(userSettings.FacebookUserId))
            {
                model.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = userSettings.FacebookUserId,
                    PlatformUserUrl = userSettings.FacebookUserUrl,
                    Platform = (int)SocialMediaPlatformType.Facebook,
                });
            }

            if (!string.IsNullOrEmpty(userSettings.LinkedInUserId))
            {
                model.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = userSettings.LinkedInUserId,
                    PlatformUserUrl = userSettings.LinkedInUserUrl,
                    Platform = (int)SocialMediaPlatformType.LinkedIn,
                });
            }

            return model;
        }
        #endregion

        /// <summary>
        /// Maps the stored status onto the index and then fills only that status's fields. Because
        /// the derived flags react to these assignments, the visibility and error state update
        /// without any further calls.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            UserSettings userSettings = await _userSettingsManager.GetSettings();

            if (userSettings.ProfessionStatus.HasValue)
            {
                // The HasValue test above already rules out null. This switch maps NotMentioned
                // and any unknown value to -1, which shows the profession picker again.
                switch (userSettings.ProfessionStatus)
                {
                    case ProfessionStatusType.NotMentioned:
                        SelectedEmploymentStatusTypeIndex = -1;
                        break;
                    case ProfessionStatusType.Student:
                        SelectedEmploymentStatusTypeIndex = 0;
                        WhereStudying = userSettings.StudentInstitute;

                        // A stored document code becomes an Image that holds only ImageCode, with
                        // no on-disk file. Submitting without a new upload then sends the same
                        // code back.
                        if (string.IsNullOrWhiteSpace(userSettings.ProofOfStudyDocument))
                        {
                            OnDiskStudyDocumentImage = null;
                            CurrentStudyDocumentImage = null;
                        }
                        else
                        {
                            OnDiskStudyDocumentImage = null;
                            CurrentStudyDocumentImage = new Image { ImageCode = userSettings.ProofOfStudyDocument };
                        }

                        break;
                    case ProfessionStatusType.Employed:
                        SelectedEmploymentStatusTypeIndex = 1;
                        JobTitle = userSettings.EmploymentJobTitle;
                        Company = userSettings.EmploymentCompany;

                        // This check uses IsNullOrEmpty, unlike the whitespace check on the study
                        // document, so a whitespace-only HR letter code still produces an Image.
                        if (string.IsNullOrEmpty(userSettings.EmploymentHrLetter))
                        {
                            OnDiskEmploymentDocumentImage = null;
                            CurrentEmploymentDocumentImage = null;
                        }
                        else
                        {
                            OnDiskEmploymentDocumentImage = null;
                            CurrentEmploymentDocumentImage = new Image
                            {
                                ImageCode = userSettings.EmploymentHrLetter
                            };
                        }

                        break;
                    case ProfessionStatusType.UnEmployed:
                        // Unemployed has no fields or documents to load. Only the index is set,
                        // which hides both sections and the upload area.
                        SelectedEmploymentStatusTypeIndex = 2;
                        break;
                    default:
                        SelectedEmploymentStatusTypeIndex = -1;
                        break;
                }
            }
            else
            {
                SelectedEmploymentStatusTypeIndex = -1;
            }
        }
    }
}
