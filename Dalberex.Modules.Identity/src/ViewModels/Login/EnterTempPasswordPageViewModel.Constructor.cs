/*
 * Builds the reactive state of the temporary-password page: a formatted phone number, a resend
 * countdown, and confirm and resend commands. Both commands are gated by validation and by
 * NoCommandsIsExecuting. Every subscription is tied to Disposal, and errors from the task commands
 * flow through Exceptions to the exception handler.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed partial class EnterTempPasswordPageViewModel
    {
        public EnterTempPasswordPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IConfigurationsManager configurationsManager,
            IUserSettingsManager userSettingsManager,
            INativeService nativeService,
            IIdentityService identityService,
            ILoginManager loginManager) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _popUpService = popUpService;
            _exceptionHandler = exceptionHandler;
            _configurationsManager = configurationsManager;
            _userSettingsManager = userSettingsManager;
            _nativeService = nativeService;
            _identityService = identityService;
            _loginManager = loginManager;

            // Created before the can-execute stream that reads TempPassword.Value, so that stream
            // starts from a real object.
            TempPassword = new ValidatableObject<string>();

            // Recomputed whenever either the country or the number changes.
            this.WhenAnyValue(vm => vm.UserCountry, vm => vm.PhoneNumber, FormatPhoneNumberText)
                .ToPropertyEx(this, vm => vm.PhoneNumberText)
                .DisposeWith(Disposal);

            // Follows whichever observable RemainingTime currently holds.
            var remainingTime = this.WhenAnyObservable(vm => vm.RemainingTime);

            // Resend is allowed when there is no countdown or when the countdown has reached zero.
            remainingTime.Select(time => !time.HasValue || time <= TimeSpan.Zero)
                .ToPropertyEx(this, vm => vm.ResendEnabled)
                .DisposeWith(Disposal);

            // Only a positive time is shown, as minutes and seconds. For example, 83 s gives
            // 01:23; hours are dropped, so 3725 s gives 02:05.
            remainingTime.Select(time => time.HasValue && time > TimeSpan.Zero ? $"{time:mm\\:ss}".ConvertToCurrentCulture() : null)
                .ToPropertyEx(this, vm => vm.Counter)
                .DisposeWith(Disposal);

            // Handles the errors that the task commands below send into Exceptions.
            Exceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);

            // CombineLatest waits until both sources have emitted, then reruns
            // ValidateTempPassword on every edit.
            var confirmCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.TempPassword.Value).Select(_ => ValidateTempPassword()))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            ConfirmCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteConfirmCommand, confirmCanExecute, Exceptions);

            var resendCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.ResendEnabled))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            ResendTempPasswordCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteResendTempPasswordCommand, resendCanExecute, Exceptions);

            // Has no can-execute gate and is not passed to RegisterNonParallelCommands below.
            FlipPasswordVisibilityCommand = ReactiveCommand.Create(ExecuteFlipPasswordVisibilityCommand);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(ConfirmCommand.IsExecuting, ResendTempPasswordCommand.IsExecuting);
        }
    }
}
