/*
 * Collects a driver's star rating and written review of a car after a trip, sends it through the
 * vehicle service, and hands a result back to whoever opened the page through a dismiss callback.
 * InitializeAsync reads the navigation parameters, taking the optional callback and the vehicle
 * and trip details from one of two trip models, and fills the bound properties. The constructor
 * wires the reactive streams: the owner and car caption follows two properties, and Submit is
 * enabled only while no command runs and the vehicle code, trip code, rating and review text are
 * all filled. Skip reports null and Submit reports true, each clearing the callback before calling
 * it so the caller gets one result.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Validations;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Enums;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.ViewModels.Rating
{
    /// <summary>
    /// Results passed through DismissAction are null when the rating is skipped and true after a
    /// rating was sent.
    /// </summary>
    public sealed class DriverRateCarPageViewModel : ReactivePageViewModel, IResultPageViewModel<bool?>
    {
        private readonly IPopUpService _popUpService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IVehicleService _vehicleService;

        [Reactive]
        public string OwnerName { get; set; }

        [Reactive]
        public string VehicleMakeAndModel { get; set; }

        /// <summary>
        /// Has no setter because the ToPropertyEx binding in the constructor fills it whenever
        /// OwnerName or VehicleMakeAndModel changes.
        /// </summary>
        [ObservableAsProperty]
        public string OwnerCar { get; }

        [Reactive]
        public ImageSource VehicleImage { get; set; }

        [Reactive]
        public string VehicleCode { get; set; }

        [Reactive]
        public string TripCode { get; set; }

        /// <summary>
        /// Submit stays disabled below 1.0; on submit the value is rounded to a whole number, e.g.
        /// 3.6 is sent as "4", and halves go to the even number, so 2.5 is sent as "2".
        /// </summary>
        [Reactive]
        public double RatingValue { get; set; }

        /// <summary>
        /// Its Value is the review text; the submit check watches the Body.Value chain, so
        /// replacing Body also re-runs the check.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> Body { get; set; }

        /// <summary>
        /// Copied from the vehicle configuration in InitializeAsync.
        /// </summary>
        [Reactive]
        public bool RatingRequired { get; set; }

        public DriverRateCarPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService,
            IConfigurationsManager configurationsManager,
            IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;
            _configurationsManager = configurationsManager;
            _vehicleService = vehicleService;

            // Created here so Body is not null when the review text is bound or read in
            // ExecuteSubmitCommand.
            Body = new ValidatableObject<string>();

            // The resource pattern gets the owner name as its first argument and the make and
            // model as its second; a new caption is produced on each change of either property,
            // starting from their initial null values.
            this.WhenAnyValue(vm => vm.OwnerName,
                              vm => vm.VehicleMakeAndModel)
                .Select(changed => string.Format(AppResource.OWnerNameAndCar, changed.Item1, changed.Item2))
                .ToPropertyEx(this,
                              vm => vm.OwnerCar);

            // Errors from commands built with Exceptions go to the injected handler; the
            // subscription ends when Disposal is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            // Skip needs no field values, only that no command is running.
            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand,
                                                         NoCommandsIsExecuting,
                                                         Exceptions);
            // The field check is false for a blank vehicle or trip code, a rating under 1.0 or a
            // blank review; e.g. with both codes set, a rating of 0.5 or a review of only spaces
            // keeps Submit disabled.
            var canExecuteSubmitCommand = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.VehicleCode,
                                                                                                vm => vm.TripCode,
                                                                                                vm => vm.RatingValue,
                                                                                                vm => vm.Body.Value,
                                                                                                (vc, tc, rv, b) => !string.IsNullOrWhiteSpace(vc)
                                                                                                               && !string.IsNullOrWhiteSpace(tc)
                                                                                                               && rv >= 1.0
                                                                                                               && !string.IsNullOrWhiteSpace(b)))
                                                                .Select(ReactiveHelpers.CanExecuteCombiner);

            SubmitCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitCommand,
                                                         canExecuteSubmitCommand,
                                                         Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Placed after both commands are created, since their IsExecuting streams are read
            // here.
            RegisterNonParallelCommands(SkipCommand.IsExecuting,
                                                     SubmitCommand.IsExecuting);
        }

        /// <summary>
        /// DismissAction is copied and cleared before the await, so a repeated run finds null and
        /// finishes on a completed task without calling the caller a second time.
        /// </summary>
        private async Task ExecuteSkipCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(null) ?? Task.CompletedTask);
        }

        private async Task ExecuteSubmitCommand()
        {
            // Built from the properties as they stand when Submit runs; the rate is written with
            // the invariant culture.
            var driverRateVehicle = new DriverRateVehicle
            {
                VehicleCode = VehicleCode,
                Rate = Math.Round(RatingValue).ToString(CultureInfo.InvariantCulture),
                TripCode = TripCode,
                Review = Body.Value
            };

            // If this call throws, the callback below is not invoked and DismissAction stays set,
            // and the error flows to Exceptions.
            await _vehicleService.DriverRateVehicle(driverRateVehicle);

            // Same copy-and-clear step as in Skip, but reporting true.
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(true) ?? Task.CompletedTask);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The base initialization runs before any property is filled.
            await base.InitializeAsync(parameters);

            RatingRequired = _configurationsManager.Configurations.Vehicle.RatingRequired;

            // The callback is optional; without it Skip and Submit finish without reporting a
            // result.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<bool?, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }

            // Locals start as null so that, when neither trip model is passed, all five properties
            // are reset to null and Submit stays disabled.
            var ownerName = default(string);
            var vehicleMakeAndModel = default(string);
            var vehicleImage = default(ImageSource);
            var vehicleCode = default(string);
            var tripCode = default(string);

            // DriverTripDetails is checked first; TripsDriver is used only when it is absent, and
            // both load the small image size with null as the second argument.
            if (parameters.TryGetValue("DriverTripDetails", out DriverTripDetails driverTripDetails))
            {
                ownerName = driverTripDetails.OwnerName;
                vehicleMakeAndModel = driverTripDetails.VehicleSummary.MakeAndModel;
                vehicleImage = ImageManager.GetImageSource(driverTripDetails.VehicleSummary.Image, null, ImageSize.Small);
                vehicleCode = driverTripDetails.VehicleSummary.Code;
                tripCode = driverTripDetails.TripCode;
            }
            else if (parameters.TryGetValue("TripsDriver", out TripsDriver tripsDriver))
            {
                ownerName = tripsDriver.OwnerName;
                vehicleMakeAndModel = tripsDriver.VehicleSummary.MakeAndModel;
                vehicleImage = ImageManager.GetImageSource(tripsDriver.VehicleSummary.Image, null, ImageSize.Small);
                vehicleCode = tripsDriver.VehicleSummary.Code;
                tripCode = tripsDriver.TripCode;
            }

            // Assigning here triggers the caption and the Submit check with the new values.
            OwnerName = ownerName;
            VehicleMakeAndModel = vehicleMakeAndModel;
            VehicleImage = vehicleImage;
            VehicleCode = vehicleCode;
            TripCode = tripCode;
        }

        public Func<bool?, Task> DismissAction { get; set; }

        public ReactiveCommand<Unit, Unit> SkipCommand { get; }

        public ReactiveCommand<Unit, Unit> SubmitCommand { get; }
    }
}
