/*
 * Backs the thank-you page shown after verification. InitializeAsync picks up an optional
 * UserDocumentStatusTracker from navigation parameters and records whether the user is a car
 * owner. The continue command either resets navigation to the role's home page or steps back past
 * the document pages. The extra-info command opens the extra information page and forwards the
 * tracker. Both commands share one busy state, so they cannot run together, and their exceptions
 * go to the injected exception handler.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class VerificationThankYouPageViewModel : ReactivePageViewModel
    {
        #region Services

        private readonly IUserSettingsManager _userSettingsManager;

        #endregion

        #region Bindables and Commands

        [Reactive] public bool IsOwner { get; set; }
        [Reactive] public UserDocumentStatusTracker UserDocumentStatusTracker { get; set; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToToExtraInfoCommand { get; }

        #endregion

        #region Constructor and Destructor

        public VerificationThankYouPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager) : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;

            #region observables

            //Handle any thrown exceptions.
            _ = Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            #endregion

            #region commands

            // Each command can run only while no other registered command is executing, and errors
            // thrown by the task are pushed into Exceptions.
            ContinueCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContinueCommand, NoCommandsIsExecuting, Exceptions);
            GoToToExtraInfoCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToToExtraInfoCommand, NoCommandsIsExecuting, Exceptions);

            #endregion

            #region helpers

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(ContinueCommand.IsExecuting, GoToToExtraInfoCommand.IsExecuting);

            #endregion
        }

        #endregion

        #region methods

        private async Task ExecuteContinueCommand()
        {
            // A null tracker means the page was not reached through the document steps, so the
            // absolute "/NavigationPage/..." path replaces the whole stack with the home page.
            if (UserDocumentStatusTracker == null)
            {
                if (IsOwner)
                { 
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                }
                else
                {
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                }
            }
            else
            { 
                // Each "../" moves back one page. For example, with TotalNumberOfSteps 3 and extra
                // documents required, the loop runs twice and the url is "../../../". Without that
                // requirement it runs three times, giving "../../../../".
                var url = "../";

                var totalNumberOfSteps = UserDocumentStatusTracker.TotalNumberOfSteps;

                totalNumberOfSteps = UserDocumentStatusTracker.UserVerificationStatus.IsExtraDocumentsActionRequired
                    ? totalNumberOfSteps - 1
                    : totalNumberOfSteps;

                for (var i = 0; i < totalNumberOfSteps; i++)
                {
                    url += "../";
                }

                await NavigationService.NavigateAsync(url);
            }
        }

        private async Task ExecuteGoToToExtraInfoCommand()
        {
            var navigationParameters = new NavigationParameters();

            // The tracker is forwarded only when one was received, so the extra info page can tell
            // both cases apart.
            if (UserDocumentStatusTracker != null)
            {
                navigationParameters.Add("UserDocumentStatusTracker", UserDocumentStatusTracker);
            }

            await NavigationService.NavigateAsync("Identity_ExtraInfo", navigationParameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("UserDocumentStatusTracker", out UserDocumentStatusTracker userDocumentStatusTracker))
            {
                UserDocumentStatusTracker = userDocumentStatusTracker;
            }


            var userSettings = await _userSettingsManager.GetSettings();

            // Only the CarOwner role counts as owner; every other role is sent to the driver home
            // in the continue command.
            IsOwner = userSettings.UserRole == UserRole.CarOwner;
        }

        #endregion
    }
}
