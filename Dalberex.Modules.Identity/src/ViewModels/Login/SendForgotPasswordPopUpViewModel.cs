/*
 * Pop-up view model that collects a country and a phone number and returns them as a tuple whose
 * first item is true through a dismiss callback. Initialize pre-fills the country, the phone
 * number and the callback from the navigation parameters. The country can be replaced by picking
 * one in a separate country pop-up. Agreeing invokes the callback once and then clears it.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public sealed partial class SendForgotPasswordPopUpViewModel : ReactivePageViewModel, IResultPageViewModel<(bool, UserCountry, string)?>
    {
        private readonly IPopUpService _popUpService;
        private readonly IExceptionHandler _exceptionHandler;

        [Reactive]
        public UserCountry UserCountry { get; set; }

        [Reactive]
        public ValidatableObject<string> PhoneNumber { get; set; }

        /// <summary>
        /// A new command is built on every read, bound to the current PhoneNumber object and the
        /// localized mobile-number label.
        /// </summary>
        public ICommand ValidatePhoneNumberCommand => 
            new RequiredValidationCommand<string>(PhoneNumber, AppResource.mobileNumber);

        public ReactiveCommand<Unit, Unit> GoToChooseCountryCommand { get; }
        public ReactiveCommand<Unit, Unit> AgreeToSendForgotPasswordCommand { get; }

        private async Task ExecuteGoToChooseCountryCommand()
        {
            // A null result from the country pop-up leaves the current country unchanged.
            if (await _popUpService.ShowResultPopUpAsync<UserCountry>("Identity_SelectCountryPopUp") is UserCountry userCountry)
                UserCountry = userCountry;
        }

        private async Task ExecuteAgreeToSendForgotPasswordCommand()
        {
            // Taken and cleared before the await so repeated execution cannot deliver the result
            // twice; with no callback the task completes immediately.
            var dismissAction = DismissAction;
            DismissAction = null;

            await (dismissAction?.Invoke((true, UserCountry, PhoneNumber.Value)) ?? Task.CompletedTask);
        }

        private bool ValidateUsernameOrPhoneNumberOrEmail()
        {
            // The required-field rule is applied first, then Validate reports whether the phone
            // number passes.
            ValidatePhoneNumberCommand.TryExecuteCommand();

            return PhoneNumber.Validate();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("UserCountry", out UserCountry userCountry))
                UserCountry = userCountry;

            // Writes into the existing PhoneNumber object, so PhoneNumber must already be set when
            // Initialize runs.
            if (parameters.TryGetValue("PhoneNumber", out string phoneNumber))
                PhoneNumber.Value = phoneNumber;

            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<(bool, UserCountry, string)?, Task> dismissAction))
                DismissAction = dismissAction;
        }

        public Func<(bool, UserCountry, string)?, Task> DismissAction { get; set; }
    }
}
