/*
 * Backs the contact-support form, where Subject and Body are validatable fields.
 * SendMessageCommand is enabled only while no command is running and both fields pass their
 * checks. Running it shows a thank-you alert and then returns to the navigation root. Initialize
 * sets the page title and prefills Subject with the same text, so a fresh form needs only a body.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class TripsConnectSupportPageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;

        [ReactiveAttribute]
        public ValidatableObject<string> Subject { get; set; }

        [ReactiveAttribute]
        public ValidatableObject<string> Body { get; set; }

        /// <summary>
        /// Each read builds a new validation command around the current Body object, with
        /// AppResource.yourReport as its message argument.
        /// </summary>
        public ICommand ValidateBodyCommand => new RequiredValidationCommand<string>(Body, AppResource.yourReport);

        public ReactiveCommand<Unit, Unit> SendMessageCommand { get; }

        public TripsConnectSupportPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler)
            : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;

            Subject = new ValidatableObject<string>();
            Body = new ValidatableObject<string>();

            // Errors pushed into the Exceptions stream, which the send command also reports to, go
            // to the injected handler; the subscription ends with Disposal.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Recomputed on every Subject.Value or Body.Value change: for example, a prefilled
            // Subject with an empty Body gives false, so sending stays disabled until a body is
            // entered.
            var canSendMessage =
                ObservableEx.CombineLatest(
                        NoCommandsIsExecuting,
                        this.WhenAnyValue(
                            vm => vm.Subject.Value,
                            vm => vm.Body.Value,
                            (_, _) =>
                                ValidateSubject() &&
                                ValidateBody()))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            SendMessageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSendMessageCommand, canSendMessage, Exceptions);

            // Registering SendMessageCommand.IsExecuting with the base class ties it to
            // NoCommandsIsExecuting, which both IsBusy and the can-send check above read.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(SendMessageCommand.IsExecuting);
        }

        private bool ValidateSubject()
        {
            // Whitespace-only text counts as empty.
            return
                !string.IsNullOrWhiteSpace(Subject.Value);
        }

        private bool ValidateBody()
        {
            // The required-field command is run on Body before Validate reports the result, so the
            // check runs on every value change and not only on submit.
            ValidateBodyCommand.TryExecuteCommand();
            return Body.Validate();
        }

        private async Task ExecuteSendMessageCommand()
        {
            await _pageDialogService.DisplayAlertAsync(AppResource.thankYouForReachingOut, AppResource.ourTeamWillReviewYourComment, Core.FE.XAM.Resources.AppResource.ok);
            
            // Runs only after the alert is dismissed, because DisplayAlertAsync completes at that
            // point.
            await NavigationService.GoBackToRootAsync();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            Title = AppResource.contactSupport;
            // Because Subject is prefilled, ValidateSubject passes unless the user clears it.
            Subject.Value = AppResource.contactSupport;
        }
    }
}
