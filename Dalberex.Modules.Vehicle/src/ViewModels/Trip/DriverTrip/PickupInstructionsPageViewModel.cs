/*
 * Presents pickup instructions for a driver trip and offers three actions: continue to the pickup
 * inspection page, or open one of two documents outside the app. Trip and vehicle details are read
 * from navigation parameters in InitializeAsync and forwarded unchanged when the inspection
 * begins. All three commands are built the same way, sharing NoCommandsIsExecuting and the
 * Exceptions stream that feeds exceptionHandler.Handle.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class PickupInstructionsPageViewModel : ReactivePageViewModel
    {
        #region -- Public properties --

        [Reactive]
        public DriverTripDetails TripDetails { get; set; }

        [Reactive]
        public BrowseVehicleDetails VehicleDetails { get; set; }

        #endregion

        #region -- Public commands --

        public ReactiveCommand<Unit, Unit> BeginInspectionCommand { get; set; }

        public ReactiveCommand<Unit, Unit> OpenRentalAgreementCommand { get; set; }

        public ReactiveCommand<Unit, Unit> OpenDepositOfTrustCommand { get; set; }

        #endregion

        #region -- Constructor --

        public PickupInstructionsPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler) : base(navigationService, cultureManager)
        {
            // Add exception handling
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Create commands
            BeginInspectionCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteBeginInspectionCommand, NoCommandsIsExecuting, Exceptions);
            OpenDepositOfTrustCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenDepositOfTrustCommand, NoCommandsIsExecuting, Exceptions);
            OpenRentalAgreementCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenRentalAgreementCommand, NoCommandsIsExecuting, Exceptions);

            // Handle IsBusy and register commands
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(
                BeginInspectionCommand.IsExecuting,
                OpenDepositOfTrustCommand.IsExecuting,
                OpenRentalAgreementCommand.IsExecuting);
        }

        #endregion

        #region -- Command Implementations --

        private async Task ExecuteBeginInspectionCommand()
        {
            // Forwards both details under the same keys this view model reads. Either one can be
            // null here if it was never supplied.
            await NavigationService.NavigateAsync("Trip_PickUpCar", new NavigationParameters
            {
                { "TripDetails", TripDetails },
                { "VehicleDetails", VehicleDetails }
            });
        }

        private async Task ExecuteOpenDepositOfTrustCommand()
        {
            // Launcher.OpenAsync hands the fixed document address to the platform, which opens it
            // in the default handler outside the app.
            await Launcher.OpenAsync(new Uri("https://storage.example/docs/Deposit_of_Trust.pdf"));
        }

        private async Task ExecuteOpenRentalAgreementCommand()
        {
            // Chooses the agreement by insurance type. If IsStandardInsurance is true, the first
            // document opens. If it is false, or VehicleDetails is null and the ?? false fallback
            // applies, the second document opens.
            if (VehicleDetails?.IsStandardInsurance ?? false)
            {
                await Launcher.OpenAsync(new Uri("http://mobileapp.example:60/DALBEREX-DOC-RA-DALBEREX-new.pdf"));
            }
            else
            {
                await Launcher.OpenAsync(new Uri("http://mobileapp.example:60/DALBEREX-DOC-RA-PERS-new.pdf"));
            }
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Runs when the page is initialized rather than on every navigation, so returning to this
        /// page does not refresh the details. A missing key leaves the property unchanged.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Get trip details
            if (parameters.TryGetValue("TripDetails", out DriverTripDetails tripDetails))
            {
                TripDetails = tripDetails;
            }

            // Get vehicle details
            if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetails))
            {
                VehicleDetails = vehicleDetails;
            }
        }

        #endregion
    }
}
