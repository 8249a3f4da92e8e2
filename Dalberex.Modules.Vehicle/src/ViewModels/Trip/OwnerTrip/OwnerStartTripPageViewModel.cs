/*
 * Shows the details an owner sees when a trip starts: the start-of-trip vehicle photos, interior
 * and exterior inspections, and the fuel level at start. When the page is pushed,
 * OnNavigationFromPush fetches the trip by its "TripCode" parameter through ITripService and
 * stores it in the shared StateManager singleton under "OwnerTripDetails". OnNavigation then reads
 * it back from that store to fill the bound lists and the fuel text. The preview commands pass the
 * chosen image to the image preview pages as navigation parameters, and the retry, reject and
 * pick-up commands are built by handler classes that receive this view model.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using System.Collections.Generic;
using System.Linq;
using ImTools;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class OwnerStartTripPageViewModel : PageViewModel
    {
        /// <summary>
        /// These services are internal rather than private, so other types in this assembly can
        /// reach them through an instance of this view model.
        /// </summary>
        internal readonly ISessionManager SessionManager;
        internal readonly IUserSettingsManager UserSettingsManager;
        internal readonly ITripService TripService;
        internal readonly IConfigurationsManager ConfigurationsManager;
        readonly IInAppReview _inAppReview;
        /// <summary>
        /// The interior and exterior lists are replaced wholesale in OnNavigation, so the setters
        /// raise change notification for the new list.
        /// </summary>
        private List<TripInspectionsStartTrip> _interiorTripInspections = new List<TripInspectionsStartTrip>();
        private List<TripInspectionsStartTrip> _exteriorTripInspections = new List<TripInspectionsStartTrip>();
        /// <summary>
        /// Holds only the start photos that were present (non-null) on the trip, in the fixed order
        /// dashboard, front, left, right, back, roof.
        /// </summary>
        private List<Core.FE.XAM.Models.Image> _inspectionImages = new List<Core.FE.XAM.Models.Image>();

        public List<Core.FE.XAM.Models.Image> InspectionImages
        {
            get => _inspectionImages;
            set => SetProperty(ref _inspectionImages, value);
        }

        private OwnerTripDetails _tripDriver;
        private DriverStartTrip _driverStartTrip;
        private DriverTripDetails _driverTripDetails;
        private string _fuelLevelLevelAtStart;
        private OwnerTripDetails _ownerTripDetails;

        /// <summary>
        /// -1 means no exterior inspection is selected; OpenExteriorTripInspections indexes with
        /// this value directly.
        /// </summary>
        int _exteriorIndex = -1;

        public DriverTripDetails DriverTripDetails
        {
            get => _driverTripDetails;
            set => SetProperty(ref _driverTripDetails, value, nameof(DriverTripDetails));
        }
        public OwnerTripDetails OwnerTripDetails
        {
            get => _ownerTripDetails;
            set => SetProperty(ref _ownerTripDetails, value, nameof(OwnerTripDetails));
        }
        public List<TripInspectionsStartTrip> InteriorTripInspections
        {
            get => _interiorTripInspections;
            set => SetProperty(ref _interiorTripInspections, value);
        }

        public int InteriorIndex
        {
            get => _interiorIndex;
            set => SetProperty(ref _interiorIndex, value);
        }

        public int ExteriorIndex
        {
            get => _exteriorIndex;
            set => SetProperty(ref _exteriorIndex, value);
        }

        public List<TripInspectionsStartTrip> ExteriorTripInspections
        {
            get => _exteriorTripInspections;
            set => SetProperty(ref _exteriorTripInspections, value);
        }

        public OwnerTripDetails TripDrivers
        {
            get => _tripDriver;
            set => SetProperty(ref _tripDriver, value, nameof(TripDrivers));
        }

        public string FuelLevelLevelAtStart
        {
            get => _fuelLevelLevelAtStart;
            set => SetProperty(ref _fuelLevelLevelAtStart, value, nameof(FuelLevelLevelAtStart));
        }

        public DriverStartTrip DriverStartTrips
        {
            get => _driverStartTrip;
            set => SetProperty(ref _driverStartTrip, value, nameof(DriverStartTrips));
        }


        /// <summary>
        /// -1 means no interior inspection is selected; OpenInteriorTripInspections indexes with
        /// this value directly.
        /// </summary>
        int _interiorIndex = -1;
        /// <summary>
        /// Each read of these expression-bodied properties builds a new handler and a new
        /// DelegateCommand.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand RetryCommand => new RetryCommandHandler(this).Subscribe();
        public DelegateCommand RejectCommand => new RejectCommandHandler(this).Subscribe();

        public DelegateCommand PickUpCarCommand => new OwnerStartTripCommandHandler(this).Subscribe();

        public DelegateCommand InteriorTripInspectionsCommand { get; }
        public DelegateCommand ExteriorTripInspectionsCommand { get; }
        public DelegateCommand<object> ViewItemsDetailsCommand { get; }

        public OwnerStartTripPageViewModel(
            ITripService tripService,
            INavigationService navigationService,
             IConfigurationsManager configurationsManager,
             ISessionManager sessionManager,
             IUserSettingsManager userSettingsManager,
            IPageDialogService pageDialogService
            ) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            ConfigurationsManager = configurationsManager;
            SessionManager = sessionManager;
            UserSettingsManager = userSettingsManager;

            ViewItemsDetailsCommand = new DelegateCommand<object>(async (obj) =>
            {
                await ViewItemDetails(obj);
            });

            ExteriorTripInspectionsCommand = new DelegateCommand(async () => await OpenExteriorTripInspections());
            InteriorTripInspectionsCommand = new DelegateCommand(async () => await OpenInteriorTripInspections());
        }

        /// <summary>
        /// Uses the current InteriorIndex to pick an inspection, so a valid index (0 or more, below
        /// the list count) must be set before this command runs. The image opens read-only because
        /// EnableEdit is false.
        /// </summary>
        private async Task OpenInteriorTripInspections()
        {
            var image = InteriorTripInspections[InteriorIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image),
                EnableEdit = false

            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
            {
                { "ImagePreview", imagePreview }
            });

        }

        /// <summary>
        /// The exterior counterpart of OpenInteriorTripInspections, driven by ExteriorIndex and
        /// ExteriorTripInspections.
        /// </summary>
        private async Task OpenExteriorTripInspections()
        {
            var image = ExteriorTripInspections[ExteriorIndex].Image;

            var imagePreview = new ImagePreview
            {
                Image = ImageManager.GetImageSource(image),
                EnableEdit = false

            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
            {
                { "ImagePreview", imagePreview }
            });

        }

        // View Item Details
        async Task ViewItemDetails(object parameter)
        {
            // Defaults to the first image. int.TryParse also leaves 0 when the parameter text is
            // not a number.
            var imageIndex = 0;

            if (parameter != null)
                int.TryParse(parameter.ToString(), out imageIndex);


            // The parameter indexes the full list, but the carousel gets only the images that have
            // a Url or an ImageCode.
            var selectedImage = InspectionImages[imageIndex];

            var images = InspectionImages
                .Where(image => !string.IsNullOrWhiteSpace(image.Url) || !string.IsNullOrWhiteSpace(image.ImageCode))
                .ToArray();

            // Translates the position from the full list to the filtered array. For example, with
            // InspectionImages [A with neither Url nor code, B, C] and parameter "2", C is
            // selected, images becomes [B, C], and the carousel opens at index 1.
            imageIndex = images.IndexOf(selectedImage);

            await NavigationService.NavigateAsync("Dalberex_CarouselImagePreview", new NavigationParameters
            {
                { "Images", images },
                { "SelectedImageIndex" ,imageIndex }
            });
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Reads the trip from the shared state store instead of the parameters. If nothing is
            // stored, or the stored item is not an OwnerTripDetails, an empty instance is used and
            // the lists below stay as they were.
            OwnerTripDetails = Singleton<StateManager>.Instance.GetItem("OwnerTripDetails") as OwnerTripDetails ?? new OwnerTripDetails();

            if (OwnerTripDetails.VehicleDashBoardImageAtStart != null)
            {
                // Photos are appended to whatever InspectionImages already holds. The list is not
                // cleared here.
                InspectionImages.Add(OwnerTripDetails.VehicleDashBoardImageAtStart);
            }

            if (OwnerTripDetails.VehicleFrontImageAtStart != null)
            {
                InspectionImages.Add(OwnerTripDetails.VehicleFrontImageAtStart);

            }

            if (OwnerTripDetails.VehicleLeftImageAtStart != null)
            {
                InspectionImages.Add(OwnerTripDetails.VehicleLeftImageAtStart);

            }

            if (OwnerTripDetails.VehicleRightImageAtStart != null)
            {
                InspectionImages.Add(OwnerTripDetails.VehicleRightImageAtStart);

            }

            if (OwnerTripDetails.VehicleBackImageAtStart != null)
            {
                InspectionImages.Add(OwnerTripDetails.VehicleBackImageAtStart);

            }

            if (OwnerTripDetails.VehicleRoofImageAtStart != null)
            {
                InspectionImages.Add(OwnerTripDetails.VehicleRoofImageAtStart);
            }

            if (OwnerTripDetails.TripInspectionsAtStart != null)
            {
                // VehicleView 1 selects exterior inspections and 0 selects interior ones. Entries
                // with any other value appear in neither list.
                ExteriorTripInspections = OwnerTripDetails.TripInspectionsAtStart.Where(ins => ins.VehicleView == 1).ToList();
                InteriorTripInspections = OwnerTripDetails.TripInspectionsAtStart.Where(ins => ins.VehicleView == 0).ToList();
            }

            if (OwnerTripDetails.FuelTankLevelAtStart != null)
            {
                // The stored number is cast to FuelTankLevel. A value that matches none of the
                // cases leaves FuelLevelLevelAtStart unchanged.
                switch ((FuelTankLevel)OwnerTripDetails.FuelTankLevelAtStart.Value)
                {
                    case FuelTankLevel.EmptyTank:
                        FuelLevelLevelAtStart = AppResource.emptyTank;
                        break;
                    case FuelTankLevel.FullTank:
                        FuelLevelLevelAtStart = AppResource.fullTank;
                        break;
                    case FuelTankLevel.HalfTank:
                        FuelLevelLevelAtStart = AppResource.halfTank;
                        break;
                    case FuelTankLevel.QuarterTank:
                        FuelLevelLevelAtStart = AppResource.quarterTank;
                        break;
                    case FuelTankLevel.ThreeQuartersTank:
                        FuelLevelLevelAtStart = AppResource.threeQuartersTank;
                        break;
                }
            }

            // All work here is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }

        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {

            // The loading indicator stays on through the fetch and any alert or navigation, and
            // HideLoading is reached after both branches.
            ShowLoading();

            // Without a "TripCode" parameter nothing is fetched, and the page keeps its current
            // state.
            if (parameters != null && parameters.ContainsKey("TripCode"))
            {
                var tripCode = parameters.GetValue<string>("TripCode");

                var response = await TripService.OwnerTripDetails(tripCode);

                OwnerTripDetails = response.Data;

                // A response with no data means the trip was not found, so the user is told and
                // sent back instead of seeing an empty page.
                if (OwnerTripDetails == null)
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.noRequestFound, Core.FE.XAM.Resources.AppResource.ok);
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // Must run before OnNavigation, which reads the trip from this store;
                    // otherwise it would fall back to an empty OwnerTripDetails.
                    Singleton<StateManager>.Instance.SetItem("OwnerTripDetails", OwnerTripDetails);


                    await OnNavigation(new NavigationParameters(), NavigationMode.New);
                }
            }
            HideLoading();
        }
    }
}
