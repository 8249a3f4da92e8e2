/*
 * Backs the alert, dialog and closeable popups with one shared view model. On first navigation it
 * reads the title, message, button texts and optional commands from parameters keyed by the
 * navigation constants. Each button navigates back to close the popup and then runs its stored
 * command, if there is one and it can execute; the close button runs nothing. The three sealed
 * subclasses add no behaviour.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Navigation = Dalberex.Common.Resources.Constants.Navigation;

namespace Dalberex.Common.ViewModels
{
    public abstract class MessagePopupViewModel : PageViewModel
    {
        private string _message;
        private string _primaryButtonText;
        private string _secondaryButtonText;
        private ICommand _primaryAction;
        private ICommand _secondaryAction;

        protected MessagePopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
            // The lambdas read the private fields when tapped, so actions stored later in
            // OnNavigation are the ones that run.
            PrimaryCommand = new DelegateCommand(async () => await CloseThen(_primaryAction));
            SecondaryCommand = new DelegateCommand(async () => await CloseThen(_secondaryAction));
            CloseCommand = new DelegateCommand(async () => await CloseThen(null));
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set => SetProperty(ref _primaryButtonText, value);
        }

        public string SecondaryButtonText
        {
            get => _secondaryButtonText;
            set => SetProperty(ref _secondaryButtonText, value);
        }

        /// <summary>
        /// Computed from the button text, so it raises no change of its own; OnNavigation raises it
        /// by hand after setting the text.
        /// </summary>
        public bool HasSecondaryButton => !string.IsNullOrWhiteSpace(SecondaryButtonText);

        public DelegateCommand PrimaryCommand { get; }

        public DelegateCommand SecondaryCommand { get; }

        public DelegateCommand CloseCommand { get; }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            // Only a new navigation reads parameters, so returning to this page keeps the values
            // it already holds.
            if (navigationMode == NavigationMode.New)
            {
                Title = parameters.GetValue<string>(Navigation.Title);
                Message = parameters.GetValue<string>(Navigation.Message);
                // A missing primary label falls back to the okay resource string, so the primary
                // button always gets text; a missing secondary label stays null and leaves
                // HasSecondaryButton false.
                PrimaryButtonText = parameters.GetValue<string>(Navigation.PrimaryButtonText) ?? Resources.AppResource.okay;
                SecondaryButtonText = parameters.GetValue<string>(Navigation.SecondaryButtonText);
                _primaryAction = parameters.GetValue<ICommand>(Navigation.PrimaryCommand);
                _secondaryAction = parameters.GetValue<ICommand>(Navigation.SecondaryCommand);
                RaisePropertyChanged(nameof(HasSecondaryButton));
            }

            return Task.CompletedTask;
        }

        private async Task CloseThen(ICommand action)
        {
            // Closing first means the action runs with the popup already gone, so any navigation
            // it starts begins from the page beneath.
            await NavigationService.GoBackAsync();
            if (action?.CanExecute(null) == true)
            {
                action.Execute(null);
            }
        }
    }

    public sealed class AlertPopupViewModel : MessagePopupViewModel
    {
        public AlertPopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }
    }

    public sealed class DialogBoxViewModel : MessagePopupViewModel
    {
        public DialogBoxViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }
    }

    public sealed class CloseablePopupViewModel : MessagePopupViewModel
    {
        public CloseablePopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }
    }
}
