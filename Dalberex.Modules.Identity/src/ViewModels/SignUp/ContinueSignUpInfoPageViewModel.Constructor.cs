/*
 * Builds the sign-up form's state. It holds validatable fields for phone, names, role, passwords
 * and referral code, plus derived role text and commands that open legal documents. The sign-up
 * command is enabled only when every required field validates, the terms are agreed and no other
 * command is running. Errors from the commands reach the exception handler through Exceptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Helpers;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    public sealed partial class ContinueSignUpInfoPageViewModel
    {
        public ContinueSignUpInfoPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPageDialogService pageDialogService,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IConfigurationsManager configurationsManager,
            IUserSettingsManager userSettingsManager,
            IFacebookTracker facebookTracker,
            IFirebaseTracker firebaseTracker,
            ICountryService countryService,
            IIdentityService identityService,
            ILoginManager loginManager) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _popUpService = popUpService;
            _exceptionHandler = exceptionHandler;
            _configurationsManager = configurationsManager;
            _userSettingsManager = userSettingsManager;
            _facebookTracker = facebookTracker;
            _firebaseTracker = firebaseTracker;
            _countryService = countryService;
            _identityService = identityService;
            _loginManager = loginManager;

            // Every field is created before any WhenAnyValue below reads its Value, so those
            // streams start from real objects.
            PhoneNumber = new ValidatableObject<string>();
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            UserRole = new ValidatableObject<UserRole?>();
            Password = new ValidatableObject<string>();
            PasswordRetype = new ValidatableObject<string>();
            // ReferralCode has no check in the sign-up can-execute below.
            ReferralCode = new ValidatableObject<string>();
            // Both password fields start masked.
            IsPasswordHidden = true;
            IsPasswordRetypeHidden = true;

            // A shared source for the two role-derived properties below.
            var userRole = this.WhenAnyValue(vm => vm.UserRole.Value);

            // True once any role is set.
            userRole.Select(role => role.HasValue)
                .ToPropertyEx(this, vm => vm.IsUserRoleChosen)
                .DisposeWith(Disposal);

            // Falls back to the chooseYoureMode resource text while no role is chosen.
            userRole.Select(role => role.HasValue ? role.ToHumanReadableString() : AppResource.chooseYoureMode)
                .ToPropertyEx(this, vm => vm.UserRoleText)
                .DisposeWith(Disposal);

            // Collects errors from every task command below and from the supplemental-terms
            // command.
            Exceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);

            GoToChooseCountryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseCountryCommand, NoCommandsIsExecuting, Exceptions);
            GoToChooseUserRoleCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseUserRoleCommand, NoCommandsIsExecuting, Exceptions);
            // These are synchronous and have no can-execute gate.
            FlipPasswordVisibilityCommand = ReactiveCommand.Create(ExecuteFlipPasswordVisibilityCommand);
            FlipPasswordRetypeVisibilityCommand = ReactiveCommand.Create(ExecuteFlipPasswordRetypeVisibilityCommand);
            NavigateToTermsAndConditionsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToTermsAndConditionsCommand, NoCommandsIsExecuting, Exceptions);
            // These two get null for can-execute and are not passed to
            // RegisterNonParallelCommands, so NoCommandsIsExecuting does not gate them.
            NavigateToDriversSupplementalTermsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToDriversSupplementalTermsCommand, null, Exceptions);
            NavigateToOwnersSupplementalTermsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToOwnersSupplementalTermsCommand, null, Exceptions);
            // Observable-based and run on the main-thread scheduler. It is not built by
            // CreateCommandFromTask, so the next line forwards its ThrownExceptions into
            // Exceptions by hand.
            NavigateToSupplementalTermsCommand = ReactiveCommand.CreateFromObservable(ExecuteNavigateToSupplementalTermsCommand, NoCommandsIsExecuting, RxApp.MainThreadScheduler);
            NavigateToSupplementalTermsCommand.ThrownExceptions.Subscribe(Exceptions.OnNext).DisposeWith(Disposal);
            NavigateToPrivacyPolicyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToPrivacyPolicyCommand, NoCommandsIsExecuting, Exceptions);
            NavigateToInsurancePolicyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteNavigateToInsurancePolicyCommand, NoCommandsIsExecuting, Exceptions);

            // WhenAnyValue emits when any of seven properties changes. The selector ignores the
            // six field values and calls each validator in order. Because && short-circuits, once
            // a check fails the later validators are not called for that emission. For example, an
            // invalid phone number skips everything from ValidateFirstName onward, including the
            // terms flag.
            var signUpCanExecute = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber.Value,
                    vm => vm.FirstName.Value,
                    vm => vm.LastName.Value,
                    vm => vm.UserRole.Value,
                    vm => vm.Password.Value,
                    vm => vm.PasswordRetype.Value,
                    vm => vm.IsTermsAgreedOn,
                    (_, _, _, _, _, _, isTermsAgreedOn) => ValidatePhoneNumber()
                        && ValidateFirstName()
                        && ValidateLastName()
                        && ValidateUserRole()
                        && ValidatePassword()
                        && ValidatePasswordRetype()
                        && isTermsAgreedOn))
                .Select(ReactiveHelpers.CanExecuteCombiner);
            SignUpCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSignUpCommand, signUpCanExecute, Exceptions);

            // Gated only by NoCommandsIsExecuting.
            CallUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallUsCommand, NoCommandsIsExecuting, Exceptions);

            // Busy state comes from the same NoCommandsIsExecuting stream that gates the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Covers every command except the two null-gated supplemental ones and the two
            // visibility flips.
            RegisterNonParallelCommands(GoToChooseCountryCommand.IsExecuting,
                GoToChooseUserRoleCommand.IsExecuting,
                NavigateToTermsAndConditionsCommand.IsExecuting,
                NavigateToSupplementalTermsCommand.IsExecuting,
                NavigateToPrivacyPolicyCommand.IsExecuting,
                NavigateToInsurancePolicyCommand.IsExecuting,
                SignUpCommand.IsExecuting,
                CallUsCommand.IsExecuting);
        }
    }
}
