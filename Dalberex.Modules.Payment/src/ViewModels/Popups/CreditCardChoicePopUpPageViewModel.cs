/*
 * Popup that asks which kind of credit card to use and reports the answer through a callback
 * passed in the navigation parameters. The Egyptian card choice reports false, the foreign card
 * reports true, and closing reports null. Each command takes the callback and clears the property
 * before invoking it, so at most one result is delivered per callback. Exceptions raised by the
 * commands flow into the Exceptions stream, which is handed to the injected exception handler.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Popups
{
    public class CreditCardChoicePopUpPageViewModel : ReactivePageViewModel, IResultPageViewModel<bool?>
    {
        private readonly IPopUpService _popUpService;

        public ReactiveCommand<Unit, Unit> EgyptianCreditCardCommand { get; }

        public ReactiveCommand<Unit, Unit> ForeignCreditCardCommand { get; }

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        public CreditCardChoicePopUpPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService)
            : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Each command can run only while NoCommandsIsExecuting allows it, and its errors are
            // pushed into Exceptions rather than thrown to the view.
            EgyptianCreditCardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteEgyptianCreditCardCommand, NoCommandsIsExecuting, Exceptions);
            ForeignCreditCardCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteForeignCreditCardCommand, NoCommandsIsExecuting, Exceptions);
            CloseCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCloseCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Only the two card choices are passed here; CloseCommand is not.
            RegisterNonParallelCommands(EgyptianCreditCardCommand.IsExecuting, ForeignCreditCardCommand.IsExecuting);
        }

        private async Task ExecuteEgyptianCreditCardCommand()
        {
            // The callback is copied and cleared before awaiting. A second tap during the await
            // therefore finds null and completes at once with Task.CompletedTask instead of
            // reporting a second result.
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(false) ?? Task.CompletedTask);
        }

        private async Task ExecuteForeignCreditCardCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(true) ?? Task.CompletedTask);
        }

        private async Task ExecuteCloseCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(null) ?? Task.CompletedTask);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If the popup service's key is missing, DismissAction stays null. All three commands
            // then finish without reporting anything.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<bool?, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }
        }

        /// <summary>
        /// This must be set, usually by Initialize, before a command runs, because it is read and
        /// then cleared on first use.
        /// </summary>
        public Func<bool?, Task> DismissAction { get; set; }
    }
}
