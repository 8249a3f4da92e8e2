/*
 * Backs the page a driver sees after a trip has ended. It turns the current DriverTripDetails into
 * several derived values: start and end inspection lists split by VehicleView, fuel level names,
 * and flags saying whether any start or end inspection data exists. It also exposes commands that
 * open image previews, the contact page, or the trip-ended page after rating pop-ups.
 * InitializeAsync supplies TripDetails, either passed in directly or built from a trip code, and
 * the constructor's reactive pipelines recompute every derived property whenever TripDetails
 * changes. All commands share the NoCommandsIsExecuting gate and the Exceptions stream, which the
 * constructor routes to the injected exception handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Services.Trips;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Utilities;
using ReactiveUI;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using Core.FE.XAM.Enums;
using Plugin.Media.Abstractions;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class DriverEndTripDetailsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Injected services: the exception handler receives everything pushed into Exceptions, the
        /// pop-up service shows the rating dialogs, and the trip service reloads trip details
        /// before leaving the page.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPopUpService _popUpService;
        private readonly ITripService _tripService;
        /// <summary>
        /// Read by the ObservableAsProperty getters below; the values themselves are fed by the
        /// ToPropertyEx pipelines in the constructor, not assigned here.
        /// </summary>
        private readonly List<TripInspectionsStartTrip> _tripInspectionsAtStart;
        private readonly List<TripInspectionsStartTrip> _tripInspectionsAtComplete;
        private readonly List<TripInspectionsStartTrip> _startExteriorTripInspections;
        private readonly bool _isStartInspectionAvailable;
        private readonly List<TripInspectionsStartTrip> _startInteriorTripInspections;
        private readonly List<TripInspectionsStartTrip> _endExteriorTripInspections;
        private readonly List<TripInspectionsStartTrip> _endInteriorTripInspections;
        private readonly bool _isEndInspectionAvailable;
        private readonly string _fuelTankLevelAtStart;
        private readonly string _fuelTankLevelAtComplete;

        [Reactive]
        public Country CurrentCountry { get; set; }

        [Reactive]
        public DriverTripDetails TripDetails { get; set; }

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> TripInspectionsAtStart => _tripInspectionsAtStart;

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> StartExteriorTripInspections => _startExteriorTripInspections;

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> StartInteriorTripInspections => _startInteriorTripInspections;

        [ObservableAsProperty]
        public bool IsStartInspectionAvailable => _isStartInspectionAvailable;

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> TripInspectionsAtComplete => _tripInspectionsAtComplete;

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> EndExteriorTripInspections => _endExteriorTripInspections;

        [ObservableAsProperty]
        public List<TripInspectionsStartTrip> EndInteriorTripInspections => _endInteriorTripInspections;

        [ObservableAsProperty]
        public bool IsEndInspectionAvailable => _isEndInspectionAvailable;

        [ObservableAsProperty]
        public string FuelTankLevelAtStart => _fuelTankLevelAtStart;

        [ObservableAsProperty]
        public string FuelTankLevelAtComplete => _fuelTankLevelAtComplete;

        [Reactive]
        public int StartExteriorIndex { get; set; }

        [Reactive]
        public int StartInteriorIndex { get; set; }

        [Reactive]
        public int EndExteriorIndex { get; set; }

        [Reactive]
        public int EndInteriorIndex { get; set; }

        public ReactiveCommand<Unit, Unit> NavigateToDriverHomePageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToDisputePageCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleDashBoardImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleFrontImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleLeftImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleRightImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleBackImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToVehicleRoofImageAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToExteriorInspectionCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToInteriorInspectionCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToExteriorEndInspectionCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToInteriorEndInspectionCommand { get; }

        public DriverEndTripDetailsPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService,
            ITripService tripService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _tripService = tripService;
            _popUpService = popUpService;

            // -1 marks that no item is selected in each of the four inspection lists; the
            // inspection commands index the lists with these values.
            StartExteriorIndex = -1;
            StartInteriorIndex = -1;
            EndExteriorIndex = -1;
            EndInteriorIndex = -1;

            // The as cast yields null when the stored "Country" item is not a Country.
            CurrentCountry = Singleton<StateManager>.Instance.GetItem("Country") as Country;

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Emits the current TripDetails on subscription and again on each assignment; every
            // pipeline driven by TripDetails branches from this one source.
            var driverTripDetailsChanged = this
                .WhenAnyValue(vm => vm.TripDetails);

            // StartWith(null) guarantees a first value before any details arrive, and null or
            // empty lists both become a fresh empty list, so the bound property is never null.
            // Example: TripDetails is null, so InspectionsAtStart is null and the property becomes
            // an empty list.
            driverTripDetailsChanged
                .Select(tripDetails => tripDetails?.InspectionsAtStart)
                .StartWith(new List<TripInspectionsStartTrip>[] { null })
                .Select(inspectionsAtStart => (inspectionsAtStart == null || inspectionsAtStart.Count == 0) ?
                    new List<TripInspectionsStartTrip>() : inspectionsAtStart)
                .ToPropertyEx(this, vm => vm.TripInspectionsAtStart, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            var inspectionsAtStartChanged = this
                .WhenAnyValue(vm => vm.TripInspectionsAtStart);

            // Entries with VehicleView 1 go to the exterior list and the next pipeline takes
            // VehicleView 0 for the interior list, so an entry with any other value appears in
            // neither.
            inspectionsAtStartChanged
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?.Where(ins => ins.VehicleView == 1).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.StartExteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            inspectionsAtStartChanged
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?.Where(ins => ins.VehicleView == 0).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.StartInteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            //TripInspections at Complete/End
            driverTripDetailsChanged
                .Select(tripDetails => tripDetails?.AccidentInspections)
                .StartWith(new List<TripInspectionsStartTrip>[] { null })
                .Select(inspectionsAtComplete => (inspectionsAtComplete == null || inspectionsAtComplete.Count == 0) ?
                    new List<TripInspectionsStartTrip>() : inspectionsAtComplete)
                .ToPropertyEx(this, vm => vm.TripInspectionsAtComplete, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // The same split as for the start inspections, applied to the list built from
            // AccidentInspections, which this page treats as the inspections at the end of the
            // trip.
            var inspectionsAtCompleteChanged = this
                .WhenAnyValue(vm => vm.TripInspectionsAtComplete);

            inspectionsAtCompleteChanged
                .Select(inspectionsAtComplete => inspectionsAtComplete?.Where(ins => ins.VehicleView == 1).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.EndExteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            inspectionsAtCompleteChanged
                .Select(inspectionsAtComplete => inspectionsAtComplete?.Where(ins => ins.VehicleView == 0).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.EndInteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            //FuelLevel
            driverTripDetailsChanged
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart)
                .StartWith(new int?[] { null })
                .Select(fuelTankLevelAtStart => TripUtilities.GetFuelLevelName(fuelTankLevelAtStart))
                .ToPropertyEx(this, vm => vm.FuelTankLevelAtStart)
                .DisposeWith(Disposal);

            // Both fuel pipelines start with null so that a fuel name exists before details load;
            // the nullable level, null included, is passed straight to
            // TripUtilities.GetFuelLevelName.
            driverTripDetailsChanged
                .Select(tripDetails => tripDetails?.FuelTankLevelAtComplete)
                .StartWith(new int?[] { null })
                .Select(fuelLevelAtEnd => TripUtilities.GetFuelLevelName(fuelLevelAtEnd))
                .ToPropertyEx(this, vm => vm.FuelTankLevelAtComplete)
                .DisposeWith(Disposal);

            // CombineLatest emits only after all three sources have produced a value and then
            // again whenever any of them changes. Each time it passes IsInspectionAvailable a
            // tuple of start fuel level, start odometer reading and start inspection list.
            ObservableEx.CombineLatest(driverTripDetailsChanged.Select(tripDetails => tripDetails?.FuelTankLevelAtStart).StartWith(new int?[] { null }),
                driverTripDetailsChanged.Select(tripDetails => tripDetails?.OdometerAtStart),
                inspectionsAtStartChanged)
                .Select(changed => IsInspectionAvailable(changed))
                .ToPropertyEx(this, vm => vm.IsStartInspectionAvailable);

            // Mirrors the start flag for the end of the trip, using the fuel level and odometer
            // reading at completion and the end inspection list.
            ObservableEx.CombineLatest(driverTripDetailsChanged.Select(tripDetails => tripDetails?.FuelTankLevelAtComplete),
                driverTripDetailsChanged.Select(tripDetails => tripDetails?.OdometerAtComplete),
                inspectionsAtCompleteChanged)
                .Select(changed => IsInspectionAvailable(changed))
                .ToPropertyEx(this, vm => vm.IsEndInspectionAvailable);

            // Every command is created with the same NoCommandsIsExecuting can-execute observable
            // and pushes its failures into Exceptions, which the constructor subscribed to the
            // exception handler.
            NavigateToDriverHomePageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToDriverHomePageCommand, NoCommandsIsExecuting, Exceptions);

            NavigateToDisputePageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToDisputePageCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleDashBoardImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleDashBoardImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleFrontImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleFrontImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleLeftImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleLeftImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleRightImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleRightImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleBackImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleBackImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToVehicleRoofImageAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToVehicleRoofImageAtCompleteCommand, NoCommandsIsExecuting, Exceptions);

            GoToExteriorInspectionCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToExteriorInspectionCommand, NoCommandsIsExecuting, Exceptions);

            GoToInteriorInspectionCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToInteriorInspectionCommand, NoCommandsIsExecuting, Exceptions);

            GoToExteriorEndInspectionCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToExteriorEndInspectionCommand, NoCommandsIsExecuting, Exceptions);

            GoToInteriorEndInspectionCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoToInteriorEndInspectionCommand, NoCommandsIsExecuting, Exceptions);

            // Busy state follows NoCommandsIsExecuting, and the IsExecuting streams of all twelve
            // commands are passed to RegisterNonParallelCommands, so a new command must be added
            // both here and in that list.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(NavigateToDriverHomePageCommand.IsExecuting,
            NavigateToDisputePageCommand.IsExecuting,
            GoToVehicleDashBoardImageAtCompleteCommand.IsExecuting,
            GoToVehicleFrontImageAtCompleteCommand.IsExecuting,
            GoToVehicleLeftImageAtCompleteCommand.IsExecuting,
            GoToVehicleRightImageAtCompleteCommand.IsExecuting,
            GoToVehicleBackImageAtCompleteCommand.IsExecuting,
            GoToVehicleRoofImageAtCompleteCommand.IsExecuting,
            GoToExteriorInspectionCommand.IsExecuting,
            GoToInteriorInspectionCommand.IsExecuting,
            GoToExteriorEndInspectionCommand.IsExecuting,
            GoToInteriorEndInspectionCommand.IsExecuting
            );
        }

        /// <summary>
        /// True as soon as any one piece of data exists. Example: (null, 12000, empty list) gives
        /// true through the odometer. (null, null, null) gives false, because a null list makes
        /// Count &gt; 0 evaluate to false.
        /// </summary>
        private static bool IsInspectionAvailable((int?, int?, List<TripInspectionsStartTrip>) info) =>
            info.Item1 != null || info.Item2 != null || info.Item3?.Count > 0;

        /// <summary>
        /// TripDetails must be set, because its TripCode is dereferenced. The trip is reloaded so
        /// the rating flags come from the service response rather than from the TripDetails already
        /// held.
        /// </summary>
        private async Task ExecuteGoToDriverHomePageCommand()
        {
            var tripDetailsResponse = await _tripService
                .DriverTripDetails(TripDetails.TripCode);

            // Each pop-up opens only when its flag is exactly false and is awaited before the next
            // step. The car rating therefore comes first, then the owner rating, then navigation.
            // Both pop-ups receive the held TripDetails, not the reloaded response.
            if (tripDetailsResponse.Data.VehicleRated == false)
            {
                await _popUpService
                    .ShowResultPopUpAsync<bool?>("Rating_DriverRateCar", new NavigationParameters { { "DriverTripDetails", TripDetails } });
            }

            if (tripDetailsResponse.Data.OwnerRated == false)
            {
                await _popUpService
                    .ShowResultPopUpAsync<bool?>("Rating_Rating", new NavigationParameters { { "DriverTripDetails", TripDetails } });
            }

            // The details are stored under "DriverTripDetails" in the shared StateManager and are
            // also passed to the next page as the "TripDetails" parameter.
            Singleton<StateManager>.Instance.SetItem("DriverTripDetails", TripDetails);
            await NavigationService.NavigateAsync("Trip_DriverTripEndedSuccessfully", new NavigationParameters { { "TripDetails", TripDetails } });
        }

        private async Task ExecuteGoToDisputePageCommand()
        {
            // The details are stored in the shared StateManager before the contact page opens, and
            // that page also receives them under the same "DriverTripDetails" key.
            Singleton<StateManager>.Instance.SetItem("DriverTripDetails", TripDetails);
            await NavigationService.NavigateAsync("Vehicle_ContactUs", new NavigationParameters { { "DriverTripDetails", TripDetails } });
        }

        /// <summary>
        /// The six AtComplete image commands each pass the matching image from TripDetails, or null
        /// when TripDetails is null.
        /// </summary>
        private async Task ExecuteGoToVehicleDashBoardImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleDashBoardImageAtComplete);

        private async Task ExecuteGoToVehicleFrontImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleFrontImageAtComplete);

        private async Task ExecuteGoToVehicleLeftImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleLeftImageAtComplete);

        private async Task ExecuteGoToVehicleRightImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleRightImageAtComplete);

        private async Task ExecuteGoToVehicleBackImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleBackImageAtComplete);

        private async Task ExecuteGoToVehicleRoofImageAtCompleteCommand() =>
            await NavigateToImagePreview(TripDetails?.VehicleRoofImageAtComplete);

        /// <summary>
        /// Indexes the filtered list with the selected position. Because the index starts at -1,
        /// the view must set it to a valid position in the matching list first; otherwise the list
        /// indexer throws and the error reaches Exceptions.
        /// </summary>
        private async Task ExecuteGoToExteriorInspectionCommand() =>
            await NavigateToImagePreview(StartExteriorTripInspections[StartExteriorIndex].Image);

        private async Task ExecuteGoToInteriorInspectionCommand() =>
            await NavigateToImagePreview(StartInteriorTripInspections[StartInteriorIndex].Image);

        private async Task ExecuteGoToExteriorEndInspectionCommand() =>
            await NavigateToImagePreview(EndExteriorTripInspections[EndExteriorIndex].Image);

        private async Task ExecuteGoToInteriorEndInspectionCommand() =>
            await NavigateToImagePreview(EndInteriorTripInspections[EndInteriorIndex].Image);

        /// <summary>
        /// Opens the shared preview page in view-only mode with download allowed. The medium-size
        /// blob URI and image source are taken for the same image, and a null URI leaves Url null.
        /// </summary>
        private async Task NavigateToImagePreview(Core.FE.XAM.Models.Image image)
        {
            var imagePreview = new ImagePreview
            {
                Url = ImageManager.GetBlobImageUri(image, ImageSize.Medium)?.OriginalString,
                Image = ImageManager.GetBlobImageSource(image, size: ImageSize.Medium),
                Stream = null,
                EnableEdit = false,
                EnableDownload = true,
                CanDelete = false,
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters { { "ImagePreview", imagePreview } });
        }

        /// <summary>
        /// The base initialization runs first, and TripDetails is assigned only afterwards.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            IObservable<DriverTripDetails> tripDetailsObservable;

            // A full DriverTripDetails parameter takes precedence over a TripCode. With neither,
            // TripDetails becomes null, so the inspection lists stay empty and both availability
            // flags are false.
            if (parameters.TryGetValue<DriverTripDetails>("TripDetails", out var tripDetails))
            {
                tripDetailsObservable = Observable.Return(tripDetails);
            }
            else if (parameters.TryGetValue<string>("TripCode", out var tripCode))
            {
                tripDetailsObservable = CreateTripDetailsObservable(tripCode);
            }
            else
            {
                tripDetailsObservable = Observable.Return<DriverTripDetails>(null);
            }

            // The assignment is observed on the main thread scheduler, because setting TripDetails
            // drives every bound property through the constructor's pipelines.
            tripDetailsObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(details => TripDetails = details);

            // Awaiting an observable subscribes to it and completes with its last value, so
            // initialization finishes only after the chosen source completes.
            await tripDetailsObservable;
        }
    }
}
