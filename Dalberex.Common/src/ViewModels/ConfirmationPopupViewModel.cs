/*
 * Backs a two-button confirmation popup. OnNavigation copies the title, body, button labels and
 * button commands from the navigation parameters. SetCommands then gives any button still lacking
 * a command one that just navigates back. Each property raises change notification through
 * SetProperty, so bound views update as values arrive.
 */
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Helpers;
using Core.FE.XAM.ViewModels.Prism;
using Core.FE.XAM.Utilities;

namespace Dalberex.Common.ViewModels
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    class ConfirmationPopupViewModel : PageViewModel
    {
        private string _body;
        private string _firstOption;
        private string _secondOption;
        private ICommand _firstCommand;
        private ICommand _secondCommand;
        
        public string Body
        {
            get => _body;
            set => SetProperty(ref _body, value);
        }

        public string FirstOption
        {
            get => _firstOption;
            set => SetProperty(ref _firstOption, value);
        }
        public string SecondOption
        {
            get => _secondOption;
            set => SetProperty(ref _secondOption, value);
        }

        public ICommand FirstCommand
        {
            get => _firstCommand;
            set => SetProperty(ref _firstCommand, value);
        }
        public ICommand SecondCommand
        {
            get => _secondCommand;
            set => SetProperty(ref _secondCommand, value);
        }
        
        public  ConfirmationPopupViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {

        }

        /// <summary>
        /// A null argument becomes a Command that awaits NavigationService.GoBackAsync, so neither
        /// button is left without a command.
        /// </summary>
        public void SetCommands(ICommand firstCommand, ICommand secondCommand)
        {
            FirstCommand = firstCommand ?? new Command(async () => await NavigationService.GoBackAsync());

            SecondCommand = secondCommand ?? new Command(async () => await NavigationService.GoBackAsync());
        }

        /// <summary>
        /// Each key is optional; a missing key leaves the current property value unchanged.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {

            if (parameters.TryGetValue("Title", out string title))
            {
                Title = title;
            }

            if (parameters.TryGetValue("Body", out string body))
            {
                Body = body;
            }
            
            if (parameters.TryGetValue("FirstOption", out string firstOption))
            {
                FirstOption = firstOption;
            }
            
            if (parameters.TryGetValue("SecondOption", out string secondOption))
            {
                SecondOption = secondOption;
            }
            
            if (parameters.TryGetValue("FirstCommand", out ICommand firstCommand))
            {
                FirstCommand = firstCommand;
            }
            
            if (parameters.TryGetValue("SecondCommand", out ICommand secondCommand))
            {
                SecondCommand = secondCommand;
            }

            // Runs last so commands passed as parameters win; only buttons still null after the
            // lookups get the go-back default.
            SetCommands(FirstCommand, SecondCommand);
            return Task.CompletedTask;
        }
    }
}
