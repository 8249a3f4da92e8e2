/*
 * Backs the driver's drop-off instructions page, whose one command opens the phone dialer with the
 * support number from the app configuration. The constructor sends every exception on the shared
 * Exceptions stream to the injected handler. It builds the command so it can run only while no
 * other command is executing, and it ties the page's busy flag to that same NoCommandsIsExecuting
 * observable.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Essentials;
using Prism.Navigation;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities;
using System.Reactive;
using System.Threading.Tasks;
using System;
using Dalberex.Common.Managers.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class DriverDropOffInstructionsPageViewModel : ReactivePageViewModel
    {
        private readonly IConfigurationsManager _configurationsManager;

        public ReactiveCommand<Unit, Unit> ContactSupportCommand { get; }

        public DriverDropOffInstructionsPageViewModel(
            INavigationService navigationService,
            IExceptionHandler exceptionHandler,
            ICultureManager cultureManager,
            IConfigurationsManager configurationsManager)
            : base(navigationService, cultureManager)
        {
            _configurationsManager = configurationsManager;
            // The subscription is added to Disposal, so it ends when the view model is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            ContactSupportCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactSupportCommand, NoCommandsIsExecuting, Exceptions);

            // Subscribe to observables from Commands
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        private async Task ExecuteContactSupportCommand()
        {
            // The tel: scheme makes Launcher hand the configured number to the device dialer
            // instead of opening a web page.
            var phonenumber = "tel:" + _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;
            await Launcher.OpenAsync(new Uri(phonenumber));
        }
    }
}
