/*
 * Backs the page shown after a driver has picked up the car. InitializeAsync loads the trip
 * details, either passed in or fetched by trip code through CreateTripDetailsObservable. OwnerName
 * is derived from those details. A fresh navigation to the page triggers a store-review prompt.
 * The other commands go back to the driver home, return to trip details with a refresh, or dial
 * support. All commands share the NoCommandsIsExecuting gate and the Exceptions stream.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Trips;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripPickUpCarSuccessfulPageViewModel : ReactivePageViewModel
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IInAppReview _inAppReview;
        private readonly ITripService _tripService;
        private readonly string _reservedText;

        public TripPickUpCarSuccessfulPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IConfigurationsManager configurationsManager,
            IInAppReview inAppReview,
            ITripService tripService
        )
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _configurationsManager = configurationsManager;
            _inAppReview = inAppReview;
            _tripService = tripService;

            // Failures from the commands created below flow into Exceptions and are passed to the
            // injected handler; the subscription ends with Disposal.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // OwnerName follows TripDetails and becomes null when the details are null.
            this
                .WhenAnyValue(vm => vm.TripDetails)
                .Select(tripDetails => tripDetails?.OwnerName)
                .ToPropertyEx(this, vm => vm.OwnerName)
                .DisposeWith(Disposal);

            // Each command can run only while no other command is executing, and its errors are
            // pushed into Exceptions.
            GoBackCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteGoBackCommand, NoCommandsIsExecuting, Exceptions);
            OkCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteOkCommand, NoCommandsIsExecuting, Exceptions);
            AskForReviewCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteAskForReviewCommand, NoCommandsIsExecuting, Exceptions);
            ContactSupportPageCommand =
                ReactiveHelpers.CreateCommandFromTask(
                    ExecuteContactSupportPageCommand,
                    NoCommandsIsExecuting,
                    Exceptions
                );

            // The busy state follows the same gate that enables the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(GoBackCommand.IsExecuting, OkCommand.IsExecuting, ContactSupportPageCommand.IsExecuting);
        }

        [Reactive] public Models.Trips.DriverTrips.DriverTripDetails TripDetails { get; set; }
        [ObservableAsProperty] public string OwnerName { get; }

        public ReactiveCommand<Unit, Unit> GoBackCommand { get; }
        public ReactiveCommand<Unit, Unit> OkCommand { get; }
        public ReactiveCommand<Unit, Unit> AskForReviewCommand { get; }
        public ReactiveCommand<Unit, Unit> ContactSupportPageCommand { get; }

        private async Task ExecuteGoBackCommand()
        {
            // Returns to the driver home route with the driver trip tab selected.
            await NavigationService.GoBackToRouteAsync("Dalberex_DriverHome", parameters: new NavigationParameters { { "SelectedTab", "Vehicle_DriverTrip" } });
        }

        private async Task ExecuteOkCommand()
        {
            // Returns to the trip details route, asking it to refresh.
            await NavigationService.GoBackToRouteAsync("Trip_TripDetails", parameters: new NavigationParameters { { "Refresh", true } });
        }

        private async Task ExecuteAskForReviewCommand()
        {
            // iOS uses the injected in-app review and Android uses Plugin.StoreReview; on any
            // other platform nothing happens.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _inAppReview.LaunchReview();
                    break;
                case Device.Android:
                    await Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
                    break;
            }    
        }

        private async Task ExecuteContactSupportPageCommand()
        {
            // Builds a tel: URI from the configured contact number and hands it to Launcher to
            // start a call.
            var phoneNumberUriString = $"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phoneNumberUriString));
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Source priority: a TripDetails parameter first, then a TripCode lookup, else a
            // single null value.
            IObservable<DriverTripDetails> tripDetailsObs;

            if (parameters.TryGetValue("TripDetails", out DriverTripDetails tripDetails))
            {
                tripDetailsObs = Observable.Return(tripDetails);
            }
            else if (parameters.TryGetValue("TripCode", out string tripCode))
            {
                tripDetailsObs = CreateTripDetailsObservable(tripCode);
            }
            else
            {
                tripDetailsObs = Observable.Return(default(DriverTripDetails));
            }
            
            // The assignment is marshalled to the main thread because TripDetails drives bindings
            // and OwnerName.
            tripDetailsObs
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(tripDetails => TripDetails = tripDetails);
            
            // Awaiting yields the observable's last value, so initialisation finishes only after
            // the details arrive, and a lookup error surfaces here.
            await tripDetailsObs;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The review is requested only on a new navigation, not when the user comes back to
            // this page.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                AskForReviewCommand.Execute();
            }
        }
    }
}
