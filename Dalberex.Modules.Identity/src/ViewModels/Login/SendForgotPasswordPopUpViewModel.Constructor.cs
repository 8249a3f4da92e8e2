/*
 * Builds the forgot-password pop-up's state: a phone number field, a country picker command, and a
 * send command. The send command is enabled only while no command runs and the input validates.
 * Both commands report their errors to Exceptions, which feeds the exception handler.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Prism.Navigation;
using ReactiveUI;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed partial class SendForgotPasswordPopUpViewModel
    {
        public SendForgotPasswordPopUpViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler) : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;
            _exceptionHandler = exceptionHandler;

            // Created before the can-execute stream that reads PhoneNumber.Value.
            PhoneNumber = new ValidatableObject<string>();

            Exceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);

            GoToChooseCountryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseCountryCommand, NoCommandsIsExecuting, Exceptions);

            // Reruns on every change to the phone number. The emitted value is discarded, so the
            // result comes only from ValidateUsernameOrPhoneNumberOrEmail.
            var agreeCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber.Value).Select(_ => ValidateUsernameOrPhoneNumberOrEmail()))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            AgreeToSendForgotPasswordCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAgreeToSendForgotPasswordCommand, agreeCanExecute, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The IsExecuting streams of both commands go to RegisterNonParallelCommands.
            RegisterNonParallelCommands(GoToChooseCountryCommand.IsExecuting, AgreeToSendForgotPasswordCommand.IsExecuting);
        }
    }
}
