/*
 * Builds the login page's reactive state and commands. A resend countdown drives a timer display,
 * and the forgot-password command is gated by that countdown. Login is gated by CanLogin on the
 * current username and password, and sign-up is gated by a flag. The navigation, skip, login,
 * forgot-password and sign-up commands all go to RegisterNonParallelCommands, and their errors
 * reach the exception handler through Exceptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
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
    public sealed partial class LoginPageViewModel
    {
        public LoginPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IConfigurationsManager configurationsManager,
            IUserSettingsManager userSettingsManager,
            ICountryService countryService,
            IIdentityService identityService,
            ILoginManager loginManager) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _popUpService = popUpService;
            _exceptionHandler = exceptionHandler;
            _configurationsManager = configurationsManager;
            _userSettingsManager = userSettingsManager;
            _countryService = countryService;
            _identityService = identityService;
            _loginManager = loginManager;
            _phoneCharacters = "0123456789";
            // Social login starts off and sign-up starts on; _signUpEnabled is read inside the
            // sign-up can-execute below.
            _loginWithSocialsEnabled = false;
            _signUpEnabled = true;

            // Set before the subscriptions below so they receive an immediate null. As a result,
            // resend and forgot-password start enabled, Counter starts null and ShowTimer starts
            // false.
            RemainingTime = Observable.Return<TimeSpan?>(null);

            var remainingTime = this.WhenAnyObservable(vm => vm.RemainingTime);

            remainingTime.Select(time => !time.HasValue || time <= TimeSpan.Zero)
                .ToPropertyEx(this, vm => vm.ResendEnabled)
                .DisposeWith(Disposal);

            // For example, 83 s formats as 01:23; hours are dropped, so 3725 s shows 02:05.
            remainingTime.Select(time => time.HasValue && time > TimeSpan.Zero ? $"{time:mm\\:ss}".ConvertToCurrentCulture() : null)
                .ToPropertyEx(this, vm => vm.Counter)
                .DisposeWith(Disposal);

            // The exact complement of ResendEnabled: the timer shows only while resend is blocked.
            remainingTime.Select(time => time.HasValue && time > TimeSpan.Zero)
                .ToPropertyEx(this, vm => vm.ShowTimer)
                .DisposeWith(Disposal);

            // Handles the errors that the task commands below send into Exceptions.
            Exceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);

            // Both commands are gated only by NoCommandsIsExecuting.
            GoToChooseCountryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseCountryCommand, NoCommandsIsExecuting, Exceptions);
            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand, NoCommandsIsExecuting, Exceptions);

            // Forgot-password stays disabled while a countdown is running.
            var forgotPasswordCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.ResendEnabled))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            ForgotPasswordCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteForgotPasswordCommand, forgotPasswordCanExecute, Exceptions);

            // CanLogin reruns on every change to either field.
            var loginCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.UsernameOrPhoneNumberOrEmail.Value, vm => vm.Password.Value, CanLogin))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            LoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteLoginCommand, loginCanExecute, Exceptions);

            // _signUpEnabled is a plain field, so a later change takes effect only on the next
            // emission of NoCommandsIsExecuting.
            GoToSignUpCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToSignUpCommand, NoCommandsIsExecuting.Select(idle => idle && _signUpEnabled), Exceptions);
            // Has no gate and is not registered below.
            FlipPasswordVisibilityCommand = ReactiveCommand.Create(ExecuteFlipPasswordVisibilityCommand);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(GoToChooseCountryCommand.IsExecuting,
                SkipCommand.IsExecuting,
                ForgotPasswordCommand.IsExecuting,
                LoginCommand.IsExecuting,
                GoToSignUpCommand.IsExecuting);
        }
    }
}
