/*
 * Lets the user pick one of three marital statuses, sends the choice to the identity service, then
 * saves it in the local user settings and navigates back. InitializeAsync preselects the entry
 * that matches the stored status, or sets -1 when nothing matches. The selected index drives
 * IsSelectMaritalVisible, and that flag, together with the shared busy state, decides whether
 * submitting is allowed. On submit, a request is built from the current settings plus the chosen
 * index, sent, and then the settings copy is updated and saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Security;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Constants;
using Dalberex.Common.Enums;
using Dalberex.Common.Extensions;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class AddEditMaritalStatusPageViewModel : ReactivePageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IIdentityService _identityService;

        /// <summary>
        /// -1 means no selection; 0, 1 and 2 index into MartialStatusTypes in the order it is
        /// built.
        /// </summary>
        [Reactive] public int SelectedMartialStatusTypeIndex { get; set; }
        [Reactive] public ObservableCollection<BaseLookup> MartialStatusTypes { get; set; }

        /// <summary>
        /// True only while SelectedMartialStatusTypeIndex is -1, as wired in the constructor.
        /// </summary>
        [ObservableAsProperty] public bool IsSelectMaritalVisible { get; }

        public ReactiveCommand<Unit, Unit> SubmitMaritalStatusCommand { get; }

        public AddEditMaritalStatusPageViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IExceptionHandler exceptionHandler, IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager,
            IIdentityService identityService) : base(navigationService, cultureManager)

        {
            _userSettingsManager = userSettingsManager;
            _identityService = identityService;
            // The order here must match the switch in InitializeAsync (Single 0, MarriedNoKids 1,
            // MarriedWithKids 2); reordering would preselect the wrong entry.
            MartialStatusTypes = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(AppResource.single, MaritalStatusType.Single.ToString()), new BaseLookup(AppResource.marriedWithNoKids, MaritalStatusType.MarriedNoKids.ToString()), new BaseLookup(AppResource.marriedWithKids, MaritalStatusType.MarriedWithKids.ToString())
            };
            // Starting at -1 keeps submit disabled until InitializeAsync finds a stored status or
            // the user picks one.
            SelectedMartialStatusTypeIndex = -1;


            this.WhenAnyValue(vm => vm.SelectedMartialStatusTypeIndex)
                .Select(selectedMartialStatusTypeIndex => selectedMartialStatusTypeIndex == -1)
                .ToPropertyEx(this, vm => vm.IsSelectMaritalVisible).DisposeWith(Disposal);

            Exceptions
                .Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Submit is enabled only when no registered command is running and a status is chosen.
            // For example, index 1 makes IsSelectMaritalVisible false, the inverted value true,
            // and the command runs if nothing else is busy.
            var createNewBookingCanExecute = NoCommandsIsExecuting
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.IsSelectMaritalVisible).Select(isSelectMaritalVisible => !isSelectMaritalVisible))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            // Failures are pushed into Exceptions, which the subscription above forwards to the
            // exception handler.
            SubmitMaritalStatusCommand = ReactiveHelpers
                .CreateCommandFromTask(ExecuteSubmitMaritalCommand,
                    createNewBookingCanExecute, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            // Registering IsExecuting feeds NoCommandsIsExecuting, so a second tap is blocked
            // while a submit is in flight and IsBusy follows it.
            RegisterNonParallelCommands(SubmitMaritalStatusCommand
                .IsExecuting);
        }

        private async Task ExecuteSubmitMaritalCommand()
        {
            // The server update comes first; if it throws, local settings stay unchanged and the
            // page does not navigate back.
            await _identityService.UpdateExtraInfo(await CreateRequestForSaveInfo());
            var x = await _userSettingsManager.GetSettings();
            // The raw index is cast straight to the enum here, while InitializeAsync maps enum to
            // index through the switch.
            x.MaritalStatus =
                (MaritalStatusType?) SelectedMartialStatusTypeIndex;
            await _userSettingsManager.UpdateProfile(x);
            await NavigationService.GoBackAsync();
        }

        private async Task<UpdateExtraInfoModel> CreateRequestForSaveInfo()
        {
            // Fresh settings supply the other extra-info fields, so they are resent alongside the
            // new marital status.
            var userSettings = await _userSettingsManager.GetSettings();
            var x = new UpdateExtraInfoModel
            {
                MaritalStatus = SelectedMartialStatusTypeIndex,
                ProfessionStatus = (int?) userSettings.ProfessionStatus.GetValueOrDefault(ProfessionStatusType.NotMentioned),
                StudentInstitute = userSettings.StudentInstitute,
                ProofOfStudyDocument = userSettings.ProofOfStudyDocument,
                EmploymentJobTitle = userSettings.EmploymentJobTitle,
                EmploymentCompany = userSettings.EmploymentCompany,
                EmploymentHrLetter = userSettings.EmploymentHrLetter
            };
            // A Facebook profile is added only when a non-blank user id is stored; the LinkedIn
            // block below follows the same rule.
            if (!string.IsNullOrWhiteSpace(userSettings.FacebookUserId))

                x.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = userSettings.FacebookUserId,
                    PlatformUserUrl = userSettings.FacebookUserUrl,

                    Platform = (int?) SocialMediaPlatformType.Facebook
                });

            if (!string.IsNullOrWhiteSpace(userSettings.LinkedInUserId))

                x.SocialProfiles.Add(new UpdateExtraInfoModel.SocialProfile
                {
                    PlatformUserId = userSettings.LinkedInUserId,
                    PlatformUserUrl = userSettings.LinkedInUserUrl,

                    Platform = (int?) SocialMediaPlatformType.LinkedIn
                });

            return x;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            var userSettings = await _userSettingsManager.GetSettings();
            // Any other value, including null, leaves the selection at -1, which keeps submit
            // disabled.
            switch (userSettings.MaritalStatus)
            {
                case MaritalStatusType.Single:
                    SelectedMartialStatusTypeIndex = 0;
                    break;
                case MaritalStatusType.MarriedNoKids:
                    SelectedMartialStatusTypeIndex = 1;
                    break;
                case MaritalStatusType.MarriedWithKids:
                    SelectedMartialStatusTypeIndex = 2;
                    break;
                default:
                    SelectedMartialStatusTypeIndex = -1;
                    break;
            }
        }
    }
}
