/*
 * Backs a popup that asks for a number. Navigation parameters supply its message, placeholder,
 * button text, starting value and the callback to run, and the two commands validate and act on
 * that state.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class PromptPopupViewModel : PageViewModel
    {
        private string _message;
        private string _placeholder;
        private string _primaryButtonText;

        public PromptPopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string Placeholder
        {
            get => _placeholder;
            set => SetProperty(ref _placeholder, value);
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set => SetProperty(ref _primaryButtonText, value);
        }

        public ValidatableObject<string> NumberValidatableObject { get; } = new ValidatableObject<string>();

        /// <summary>
        /// Replaced from the PrimaryAction parameter on each navigation that carries parameters.
        /// Its argument is a nullable double.
        /// </summary>
        public Action<double?> PromptAction { get; private set; }

        /// <summary>
        /// A new command instance is built on every read, bound to NumberValidatableObject and
        /// labelled with the proposed daily rate text.
        /// </summary>
        public DelegateCommand ValidateNumberCommand => new RequiredValidationCommand<string>(NumberValidatableObject, AppResource.proposedDailyRate);

        /// <summary>
        /// Also rebuilt on every read. The handler is given this view model, which is how it can
        /// reach the values set in OnNavigation.
        /// </summary>
        public DelegateCommand PromptCommand => new PromptCommandHandler(this).Subscribe();

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // With no parameters, the popup keeps whatever values it already held.
            if (parameters == null)
            {
                return Task.CompletedTask;
            }

            Message = parameters.GetValue<string>("Message");
            Placeholder = parameters.GetValue<string>("Placeholder");
            PrimaryButtonText = parameters.GetValue<string>("PrimaryButtonText");
            // Pre-fills the input with the caller's previous number as text, so validation works
            // on the same string the user edits.
            NumberValidatableObject.Value = parameters.GetValue<string>("PreviousNumber");
            PromptAction = parameters.GetValue<Action<double?>>("PrimaryAction");
            return Task.CompletedTask;
        }
    }
}
