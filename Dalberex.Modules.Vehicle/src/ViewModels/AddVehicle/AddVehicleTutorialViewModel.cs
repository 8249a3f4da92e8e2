/*
 * Takes two video source strings from the navigation parameters and exposes them for binding,
 * along with a back command. The sources are set only in OnNavigation.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleTutorialViewModel : PageViewModel
    {
        public AddVehicleTutorialViewModel(INavigationService navigationService, IPageDialogService pageDialogService)
            : base(navigationService, pageDialogService)
        {
        }

        public string FirstVideoSource { get; private set; }

        public string SecondVideoSource { get; private set; }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // A null parameter set leaves both sources null, and a missing key gives the default
            // string value, which is null.
            FirstVideoSource = parameters?.GetValue<string>(nameof(FirstVideoSource));
            SecondVideoSource = parameters?.GetValue<string>(nameof(SecondVideoSource));
            // The change notifications are raised by hand because both properties are private-set
            // auto-properties with no notification of their own.
            RaisePropertyChanged(nameof(FirstVideoSource));
            RaisePropertyChanged(nameof(SecondVideoSource));
            return Task.CompletedTask;
        }
    }
}
