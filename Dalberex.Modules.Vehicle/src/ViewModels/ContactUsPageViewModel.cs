/*
 * Drives a contact form tied to one driver trip: the user's subject and complaint text are sent
 * through the vehicle service, a thank-you alert is shown, and the page navigates away. Initialize
 * must run first: it supplies the trip details and the push-origin flag from the navigation
 * parameters and pre-fills the subject. The send command is enabled only while no command runs, a
 * trip is present, the subject is not blank, the body passes its required validation, and no send
 * has yet started. Exceptions from the command go to the shared exception handler, and busy state
 * follows command execution.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;
using Prism.Navigation;
using Dalberex.Modules.Vehicle.Resources;
using System.Reactive.Linq;
using ReactiveUI;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.Validations;
using Prism.Services;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using ReactiveUI.Fody.Helpers;
using System.Windows.Input;
using System.Reactive.Disposables;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class ContactUsPageViewModel : ReactivePageViewModel
    {
        //Fields
        private readonly IPageDialogService _pageDialogService;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Set only in Initialize, and only when "NavigationFromPush" is present and true; it
        /// decides whether a successful send goes back one page or back to the root.
        /// </summary>
        private  bool _isComingFromNotification;

        //Properties
        [Reactive]
        public ValidatableObject<string> Subject { get; set; }
        [Reactive]
        public ValidatableObject<string> Body { get; set; }
        [Reactive]
        public bool IsFirstClick { get; set; }
        [Reactive]
        public DriverTripDetails DriverTripDetails { get; set; }
        /// <summary>
        /// A new validation command is built on every read, always bound to the Body instance
        /// current at that moment.
        /// </summary>
        public ICommand ValidateBodyCommand 
            => new RequiredValidationCommand<string>(Body, name: AppResource.yourComplain);

        public ReactiveCommand<Unit, Unit> SendMessageCommand { get; }

        public ContactUsPageViewModel(INavigationService navigationService,
                                        ICultureManager cultureManager,
                                        IPageDialogService pageDialogService,
                                        IExceptionHandler exceptionHandler,
                                        IUserSettingsManager userSettingsManager,
                                        IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            _isComingFromNotification = false;
            _pageDialogService = pageDialogService;
            _userSettingsManager = userSettingsManager;
            _vehicleService = vehicleService;
            Subject = new ValidatableObject<string>();
            Body = new ValidatableObject<string>();
            IsFirstClick = true;

            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            // The WhenAnyValue selector is re-run whenever the flag, the trip, the subject text or
            // the body text changes, so validation errors appear as the user types; its result is
            // combined with NoCommandsIsExecuting through CanExecuteCombiner.
            var canExecute = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.IsFirstClick,
                                                                                   vm => vm.DriverTripDetails,
                                                                                   vm => vm.Subject.Value,
                                                                                   vm => vm.Body.Value,
                                                                                   (isFirstClick, _, _, _) => isFirstClick 
                                                                                   && ValidateDriverTripDetails() 
                                                                                   && ValidateSubject() 
                                                                                   && ValidateBody()))
                                                                                   .Select(ReactiveHelpers.CanExecuteCombiner);

            SendMessageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSendMessageCommand, canExecute, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Feeds the send command's running state into the non-parallel tracking, which in turn
            // drives NoCommandsIsExecuting and so the busy indicator.
            RegisterNonParallelCommands(SendMessageCommand.IsExecuting);
        }

        private bool ValidateDriverTripDetails()
        {
            return DriverTripDetails != null;
        }

        private bool ValidateSubject()
        {
            return !string.IsNullOrWhiteSpace(Subject.Value);
        }

        private bool ValidateBody()
        {
            // Runs the required-field command to update Body's error state, and Body.Validate()
            // then returns the result the button depends on.
            ValidateBodyCommand.TryExecuteCommand();
            return Body.Validate();
        }

        private async Task ExecuteSendMessageCommand()
        {
           // Cleared before the first await so the canExecute pipeline turns the button off at
           // once.
           IsFirstClick = false;

            var userSettings = await _userSettingsManager.GetSettings();
            // The trip code is prefixed to the message, e.g. trip code "T42" and body "Late
            // pickup" are sent as "T42 : Late pickup".
            await _vehicleService.ContactUs(userSettings.UserName, Subject.Value, DriverTripDetails.TripCode+" : "+Body.Value);

            await _pageDialogService.DisplayAlertAsync(AppResource.thankYouForReachingOut, AppResource.ourTeamWillReviewYourComment, Core.FE.XAM.Resources.AppResource.ok);

            // Opened from a push notification, the page returns only to the previous page;
            // otherwise the whole stack unwinds to the root.
            if (_isComingFromNotification)
            {
                await NavigationService.GoBackAsync();
            }
            else
            {
                await NavigationService.GoBackToRootAsync();
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            Title = AppResource.contactUs;

            // With no "DriverTripDetails" parameter the property stays null and the send button
            // stays disabled.
            if(parameters.TryGetValue("DriverTripDetails",out DriverTripDetails driverTripDetails))
            {
                DriverTripDetails = driverTripDetails;
            }
            if(parameters.TryGetValue("NavigationFromPush",out bool navigationFromPush) && navigationFromPush == true)
            {
                _isComingFromNotification = true;
            }

            // Pre-filling the subject with the page title satisfies the subject check without user
            // input.
            Subject.Value = AppResource.contactUs;

            // Re-armed on every navigation to the page so a reused view model can send again.
            IsFirstClick = true;
        }
    }

}
