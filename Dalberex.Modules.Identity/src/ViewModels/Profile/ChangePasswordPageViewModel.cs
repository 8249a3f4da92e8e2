/*
 * View model for a password change page that is opened either from login or from account settings.
 * InitializeAsync reads navigation parameters to set ViewMode, an optional user role and an
 * optional prefilled current password. ViewMode then decides the back and visibility flags, which
 * fields are validated, and which branch ExecuteChangePasswordCommand takes. The command's
 * can-execute joins field validity with NoCommandsIsExecuting. A successful change from login
 * clears the forced-change flag, makes sure a role is chosen and navigates to that role's home
 * page. A successful change from settings goes back.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using CommonResource = Dalberex.Common.Resources.AppResource;
using CoreResource = Core.FE.XAM.Resources.AppResource;
using IdentityResource = Dalberex.Modules.Identity.Resources.AppResource;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class ChangePasswordPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// These are compared with response.SuccessCode from the identity service. Any other code
        /// matches neither case, so no dialog is shown and no navigation happens.
        /// </summary>
        private const int SuccessfulCode = 0;
        private const int WrongOldPasswordCode = 117;

        private readonly IPageDialogService _pageDialogService;
        private readonly IPopUpService _popUpService;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IIdentityService            _identityService;

        /// <summary>
        /// Set only in InitializeAsync. It falls back to None when the parameter is missing, and in
        /// that case the validity lambda below always yields false.
        /// </summary>
        [Reactive] public ChangePasswordPageMode ViewMode { get; set; }

        /// <summary>
        /// Resolved only in FromLogin mode. If it is still null on success, the user is made to
        /// pick a role through a popup.
        /// </summary>
        [Reactive] public UserRole? UserRole { get; set; }

        /// <summary>
        /// The three wrappers are created in the constructor before any observable reads their
        /// Value, so the WhenAnyValue paths in the validity check never start from a null wrapper.
        /// </summary>
        [Reactive] public ValidatableObject<string> CurrentPassword { get; set; }
        [Reactive] public ValidatableObject<string> NewPassword { get; set; }
        [Reactive] public ValidatableObject<string> NewPasswordRetype { get; set; }

        /// <summary>
        /// Both flags come from ViewMode with the same test. They are true for None and
        /// FromAccountSetting and false for FromLogin.
        /// </summary>
        [ObservableAsProperty] public bool CanGoBack { get; }
        [ObservableAsProperty] public bool IsCurrentPasswordVisible { get; }

        public ChangePasswordPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IIdentityService identityService)
            : base(navigationService, cultureManager)
        {
            _pageDialogService   = pageDialogService;
            _popUpService        = popUpService;
            _userSettingsManager = userSettingsManager;
            _identityService     = identityService;

            // Order matters here. The wrappers must exist before the observables reference them,
            // and ChangePasswordCommand must be assigned before RegisterAsDedicatedProgressCommand
            // reads its IsExecuting.
            InitializeProperties();
            InitializeObservableProperties();
            InitializeExceptionHandling(exceptionHandler);
            ChangePasswordCommand = VerifyUpdateProfileIsValidObservable();
            RegisterAsDedicatedProgressCommand();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Example: with no "ChangePasswordPageMode" key, ViewMode is None, the title keeps its
            // current value and the command stays disabled.
            ViewMode =
                parameters.TryGetValue("ChangePasswordPageMode", out ChangePasswordPageMode mode)
                    ? mode
                    : ChangePasswordPageMode.None;

            if (ViewMode == ChangePasswordPageMode.FromLogin)
            {
                // A role passed in the parameters wins. Otherwise the stored settings are read,
                // which gives null unless the stored role is CarOwner or Driver.
                UserRole = parameters.TryGetValue("UserRole", out UserRole userRole)
                    ? userRole
                    : await ResolveUserRole();
            }

            // A prefilled value is sent as the old password in FromLogin mode, unless it is blank.
            if (parameters.TryGetValue("CurrentPassword", out string currentPassword))
            {
                CurrentPassword.Value = currentPassword;
            }

            // In None mode the existing Title is kept rather than replaced with a mode-specific
            // resource.
            var currentTitle = ViewMode switch
            {
                ChangePasswordPageMode.FromLogin          => IdentityResource.resetPasswordCaps,
                ChangePasswordPageMode.FromAccountSetting => IdentityResource.changePasswordCaps,
                _                                         => Title
            };
            Title = currentTitle;
        }

        #region Commands

        /// <summary>
        /// A new validation command is built on every read, so it captures the ViewMode in effect
        /// at that moment.
        /// </summary>
        public ICommand ValidateOldPasswordCommand =>
            new PasswordValidationCommand<string>(CurrentPassword, ViewMode == ChangePasswordPageMode.FromAccountSetting, false);

        public ICommand ValidatePasswordCommand =>
            new PasswordValidationCommand<string>(NewPassword, true, true);

        public ICommand ValidatePasswordRetypeCommand =>
            new PasswordRetypeValidationCommand<string>(NewPasswordRetype, NewPassword, true);

        public ReactiveCommand<Unit, Unit> ChangePasswordCommand { get; }

        #endregion

        private async Task ExecuteChangePasswordCommand()
        {
            switch (ViewMode)
            {
                // If the current password field is blank, NewPassword is sent as both the old and
                // the new value. The `is { } response` pattern means a null response matches no
                // case, and nothing happens.
                case ChangePasswordPageMode.FromLogin when await _identityService.ResetPassword(
                                        string.IsNullOrWhiteSpace(CurrentPassword.Value)
                                            ? NewPassword.Value
                                            : CurrentPassword.Value,
                                        NewPassword.Value) is { } response:
                {
                    switch (response.SuccessCode)
                    {
                        case SuccessfulCode:
                        {
                            // The settings are saved with the flag cleared before anything else,
                            // so a later failure in role selection or navigation does not bring
                            // the requirement back.
                            var userSettings = await _userSettingsManager.GetSettings();
                            userSettings.IsChangePasswordRequired = false;
                            
                            await _userSettingsManager.UpdateProfile(userSettings);

                            await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex,
                                IdentityResource.successMessageResetPassword, CoreResource.ok);

                            // The popup repeats until a role is returned, and each empty result
                            // shows an alert first. isUserRoleChanged marks that the role came
                            // from the popup, so the settings are saved a second time with it.
                            var isUserRoleChanged = false;
                            while (!UserRole.HasValue)
                            {
                                isUserRoleChanged = true;
                                UserRole = await _popUpService.ShowResultPopUpAsync<UserRole?>("Identity_SelectUserRolePopUp");

                                if (!UserRole.HasValue)
                                {
                                    await _pageDialogService.DisplayAlertAsync(
                                        null, IdentityResource.mustSelectUserRole, IdentityResource.ok);
                                }
                            }

                            if (isUserRoleChanged)
                            {
                                userSettings.UserRole = UserRole.Value;
                                
                                await _userSettingsManager.UpdateProfile(userSettings);
                            }

                            // The absolute "/NavigationPage/..." URIs replace the navigation
                            // stack. Any role other than CarOwner or Driver leads to no
                            // navigation.
                            switch (UserRole.Value)
                            {
                                case Common.Enums.UserRole.CarOwner:
                                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                                    break;
                                case Common.Enums.UserRole.Driver:
                                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                                    break;
                            }

                            break;
                        }
                        case WrongOldPasswordCode:
                        {
                            await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex,
                                IdentityResource.youOldPasswordIsIncorrect, CoreResource.ok);
                            break;
                        }
                    }

                    break;
                }
                
                // In settings mode both values come straight from the fields. As above, a null
                // response matches no case and nothing happens.
                case ChangePasswordPageMode.FromAccountSetting when await _identityService.ResetPassword(
                                        CurrentPassword.Value,
                                        NewPassword.Value) is { } response:
                {
                    switch (response.SuccessCode)
                    {
                        case SuccessfulCode:
                            await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex,
                                IdentityResource.successMessageResetPassword, CoreResource.ok);
                            // Navigation waits until the success alert is dismissed.
                            await NavigationService.GoBackAsync();
                            break;
                        case WrongOldPasswordCode:
                            await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex,
                                IdentityResource.youOldPasswordIsIncorrect, CoreResource.ok);
                            break;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Runs the field's validation command first and then returns the field's own Validate
        /// result. The same pattern is used for the other two fields below.
        /// </summary>
        private bool ValidateCurrentPassword()
        {
            ValidateOldPasswordCommand.TryExecuteCommand();
            return CurrentPassword.Validate();
        }

        private bool ValidateNewPassword()
        {
            ValidatePasswordCommand.TryExecuteCommand();
            return NewPassword.Validate();
        }

        private bool ValidateNewPasswordRetype()
        {
            ValidatePasswordRetypeCommand.TryExecuteCommand();
            return NewPasswordRetype.Validate();
        }

        /// <summary>
        /// Example: a stored role of Driver returns Driver. Any stored value other than CarOwner or
        /// Driver returns null, which later triggers the role popup.
        /// </summary>
        private async Task<UserRole?> ResolveUserRole()
        {
            var userSettings = await _userSettingsManager.GetSettings();

            return userSettings.UserRole
                is Common.Enums.UserRole.CarOwner
                or Common.Enums.UserRole.Driver
                ? userSettings.UserRole
                : null;
        }

        private void InitializeProperties()
        {
            CurrentPassword      = new ValidatableObject<string>();
            NewPassword          = new ValidatableObject<string>();
            NewPasswordRetype    = new ValidatableObject<string>();
        }
        
        /// <summary>
        /// Both subscriptions are tied to Disposal, so they end with the view model.
        /// </summary>
        private void InitializeObservableProperties()
        {
            this.WhenAnyValue(vm => vm.ViewMode)
                .Select(viewMode => viewMode == ChangePasswordPageMode.None ||
                                    viewMode == ChangePasswordPageMode.FromAccountSetting)
                .ToPropertyEx(this, vm => vm.CanGoBack)
                .DisposeWith(Disposal);
            
            this.WhenAnyValue(vm => vm.ViewMode)
                .Select(viewMode => viewMode == ChangePasswordPageMode.None ||
                                    viewMode == ChangePasswordPageMode.FromAccountSetting)
                .ToPropertyEx(this, vm => vm.IsCurrentPasswordVisible)
                .DisposeWith(Disposal);
        }

        private void InitializeExceptionHandling(IExceptionHandler exceptionHandler)
        {
            // Errors from commands created with this Exceptions stream, including
            // ChangePasswordCommand, are passed to the injected handler.
            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);
        }

        private ReactiveCommand<Unit, Unit> VerifyUpdateProfileIsValidObservable()
        {
            // This is re-evaluated whenever ViewMode or any of the three values changes. The
            // lambda ignores the values it receives and validates the wrappers directly, so
            // validation runs on each edit. FromLogin skips the current password, and the default
            // branch covers FromAccountSetting. Because && short-circuits, later fields are not
            // validated in a pass where an earlier one fails.
            var changePasswordIsValid = NoCommandsIsExecuting
                    .CombineLatest(
                        this.WhenAnyValue(vm => vm.ViewMode,
                                          vm => vm.CurrentPassword.Value,
                                          vm => vm.NewPassword.Value,
                                          vm => vm.NewPasswordRetype.Value,
                                          (viewMode, _, _, _) =>
                                          {
                                              switch (viewMode)
                                              {
                                                  case ChangePasswordPageMode.None:
                                                      return false;
                                                  case ChangePasswordPageMode.FromLogin:
                                                      return ValidateNewPassword() && ValidateNewPasswordRetype();
                                                  default:
                                                      return ValidateCurrentPassword() && ValidateNewPassword() &&
                                                             ValidateNewPasswordRetype();
                                              }
                                          }))
                    .Select(ReactiveHelpers.CanExecuteCombiner);
            
            // Exceptions is passed in here so that failures inside ExecuteChangePasswordCommand
            // reach the handler wired in InitializeExceptionHandling.
            return ReactiveHelpers.CreateCommandFromTask(ExecuteChangePasswordCommand,
                                                         changePasswordIsValid,
                                                         Exceptions);
        }

        /// <summary>
        /// Ties IsBusy to NoCommandsIsExecuting and registers the command's IsExecuting as a
        /// non-parallel command. NoCommandsIsExecuting is also an input to the command's own
        /// can-execute above.
        /// </summary>
        private void RegisterAsDedicatedProgressCommand()
        {
            this.SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            this.RegisterNonParallelCommands(ChangePasswordCommand.IsExecuting);
        }
    }
}
