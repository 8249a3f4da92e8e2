/*
 * Runs the first sign-up step: the user picks a country and enters a phone number, a verification
 * SMS is requested, and the page navigates according to the response code. The country comes from
 * the navigation parameters, or otherwise from LoginPageViewModel.GetDefaultCountry, and the
 * country pop-up can replace it. Verify is enabled only when no command is running and the phone
 * number validates. An optional UserRole received on arrival is forwarded to the next page.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Parameters;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.ViewModels.Login;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.SignUp
{
    public sealed class SimpleSignUpPageViewModel : ReactivePageViewModel
    {
        private readonly IPopUpService _popUpService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ICountryService _countryService;
        private readonly IIdentityService _identityService;

        /// <summary>
        /// Set by InitializeAsync. ExecuteVerifyPhoneNumberCommand dereferences it with !, so it
        /// depends on initialization having completed.
        /// </summary>
        [Reactive] public UserCountry? Country { get; set; } = null;

        [Reactive] public ValidatableObject<string> PhoneNumber { get; set; } = new();

        [Reactive] public UserRole? UserRole { get; set; } = null;

        /// <summary>
        /// Each read creates a new command that is bound to the current PhoneNumber object.
        /// </summary>
        public ICommand ValidatePhoneNumberCommand => new PhoneNumberValidationCommand<string>(PhoneNumber, shouldHidePrefix:true);

        public ReactiveCommand<Unit, Unit> VerifyPhoneNumberCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> GoToChooseCountryCommand { get; private set; }

        public SimpleSignUpPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler,
            IConfigurationsManager configurationsManager,
            ICountryService countryService,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;
            _configurationsManager = configurationsManager;
            _countryService = countryService;
            _identityService = identityService;
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            GoToChooseCountryCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToChooseCountryCommand, NoCommandsIsExecuting, Exceptions);

            // Every change to PhoneNumber.Value re-runs validation. Its result is combined with
            // NoCommandsIsExecuting through CanExecuteCombiner to enable or disable Verify.
            var verifyCommandCanExecuteObservable = this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.PhoneNumber.Value, (string _) => ValidateUsernameOrPhoneNumberOrEmail()))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            VerifyPhoneNumberCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteVerifyPhoneNumberCommand, verifyCommandCanExecuteObservable, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(GoToChooseCountryCommand.IsExecuting, VerifyPhoneNumberCommand.IsExecuting);
        }
        private async Task ExecuteGoToChooseCountryCommand()
        {
            // A null result leaves the current country unchanged.
            var country = await _popUpService.ShowResultPopUpAsync<UserCountry>("Identity_SelectCountryPopUp");
            if (country is not null)
            {
                Country = country;
            }
        }

        private async Task ExecuteVerifyPhoneNumberCommand()
        {
            var response = await _identityService.SendVerificationSms2(PhoneNumber.Value, Country!.CountryCode);
            // The keys are property names, the same ones InitializeAsync reads, so the next pages
            // must look up these exact names.
            var parameters = new NavigationParameters
            {
                {nameof(PhoneNumber), PhoneNumber.Value},
                {nameof(IdentityModuleNavigationParameterKeys.UserCountry), Country}
            };

            // The role is forwarded only when one was received.
            if (UserRole.HasValue)
            {
                parameters.Add(nameof(UserRole), UserRole.Value);
            }

            // Codes 0, 138 and 150 lead to VerifyPhone, and 120 leads to ContinueSignUpPage. Any
            // other code leaves the user on this page, and nothing here reports it.
            switch (response.SuccessCode)
            {
                // không tồn tại thông tin số điện thoại
                // tiến hành đăng kí
                case 0:
                // đã tồn tại thông tin số điện thoại
                // nhưng user chưa xác thực
                // tiến hành đăng kí
                case 138:
                // đã tồn tại thông tin emailPhoneNumber
                // và user đã xác thực
                // không hợp lệ, cần phải đăng kí số điện thoại mới
                case 150:
                {
                    await NavigationService.NavigateAsync("Identity_VerifyPhone", parameters);
                    break;
                }

                case 120:
                {
                    await NavigationService.NavigateAsync("Identity_ContinueSignUpPage", parameters);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the phone number validation command, then returns PhoneNumber.Validate(). The
        /// can-execute pipeline calls this on every change of the value.
        /// </summary>
        private bool ValidateUsernameOrPhoneNumberOrEmail()
        {
            ValidatePhoneNumberCommand.TryExecuteCommand();
            return PhoneNumber.Validate();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // A country passed in the parameters takes precedence over looking up the default.
            if (parameters.TryGetValue(nameof(IdentityModuleNavigationParameterKeys.UserCountry),out UserCountry? userCountry))
            {
                Country = userCountry;
            }
            else
            {
                // Only the country from the returned pair is used.
                var (_, country) = await LoginPageViewModel.GetDefaultCountry(_configurationsManager, _countryService);
                Country = country;
            }

            if (parameters.TryGetValue(nameof(PhoneNumber), out string? phoneNumber))
            {
                PhoneNumber.Value = phoneNumber;
            }

            // UserRole is a value type, so it is assigned only when the key is present.
            if (parameters.TryGetValue(nameof(UserRole), out UserRole userRole))
            {
                UserRole = userRole;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
    }
}
