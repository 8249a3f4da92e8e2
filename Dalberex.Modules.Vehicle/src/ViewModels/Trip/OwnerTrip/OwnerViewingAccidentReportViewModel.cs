/*
 * Backs a read-only page where a vehicle owner reviews an accident report from a trip. On a new
 * navigation, OnNavigation takes the trip, vehicle, trip-start, accident and service-center models
 * from the navigation parameters. It derives display values (city and area, direct billing, fuel
 * level at start) and splits the report's inspection photos into exterior and interior lists plus
 * one flat image collection. The three preview commands read the photo at the currently selected
 * index and open it in the image preview page with editing off. ReviewingCommand passes this whole
 * view model to a separate handler.
 */
using Core.FE.XAM.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class OwnerViewingAccidentReportViewModel : PageViewModel
    {
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can reach these
        /// services, such as the handler that ReviewingCommand is given this instance through.
        /// </summary>
        internal readonly ITripService TripService;
        internal readonly IAccidentService AccidentService;

        /// <summary>
        /// The value -1 means nothing is selected. Each preview command indexes its list with the
        /// current value, so a valid position must be set before the matching command runs.
        /// </summary>
        private int _imageIndex = -1;
        private int _interiorIndex = -1;
        private int _exteriorIndex = -1;
        /// <summary>
        /// These start as empty lists, so a binding made before navigation sees no items rather
        /// than null. OnNavigation replaces them only when the report has an inspection list.
        /// </summary>
        private List<TripInspectionsStartTrip> _interiorInspections = new List<TripInspectionsStartTrip>();
        private List<TripInspectionsStartTrip> _exteriorInspections = new List<TripInspectionsStartTrip>();
        private ObservableCollection<LocationGroup> _locationGroups;
        private BrowseVehicleDetails _vehicleDetails;
        private string _cityArea;
        private bool _directBilling;
        private ServiceCenters _serviceCenters;
        private string _details;
        private AccidentReport _reportTripAccident;
        private ServiceCenterBranches _serviceCenterBranches;
        private StartTrip _endTrip;
        private ObservableCollection<ImageObservable> _images;
        private string _fuelLevelAtStart;
        private List<Image> IxnezoImages { get; }
        internal bool IsValid { get; set; } = true;
        /// <summary>
        /// Holds the OwnerTripDetails passed under "TripDetails", or null when that key is absent.
        /// </summary>
        internal OwnerTripDetails TripDrivers { get; set; }

        public BrowseVehicleDetails VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }
        public ObservableCollection<ImageObservable> Images 
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }
        public List<TripInspectionsStartTrip> InteriorInspections
        {
            get => _interiorInspections;
            set => SetProperty(ref _interiorInspections, value);
        }
        public List<TripInspectionsStartTrip> ExteriorInspections
        {
            get => _exteriorInspections;
            set => SetProperty(ref _exteriorInspections, value);
        }
        public int ImageIndex
        {
            get => _imageIndex;
            set => SetProperty(ref _imageIndex, value);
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
        public StartTrip EndTrip
        {
            get => _endTrip;
            set => SetProperty(ref _endTrip, value);
        }
        public string Details
        {
            get => _details;
            set => SetProperty(ref _details, value);
        }
        public AccidentReport ReportTripAccident
        {
            get => _reportTripAccident;
            set => SetProperty(ref _reportTripAccident, value);
        }
        public ObservableCollection<LocationGroup> LocationGroups
        {
            get => _locationGroups;
            set => SetProperty(ref _locationGroups, value);
        }
        public ServiceCenters ServiceCenters
        {
            get => _serviceCenters;
            set => SetProperty(ref _serviceCenters, value);
        }
        public ServiceCenterBranches ServiceCenterBranches
        {
            get => _serviceCenterBranches;
            set => SetProperty(ref _serviceCenterBranches, value);
        }
        public string CityArea
        {
            get => _cityArea;
            set => SetProperty(ref _cityArea, value);
        }
        public bool DirectBilling
        {
            get => _directBilling;
            set => SetProperty(ref _directBilling, value);
        }
        public string FuelLevelAtStart
        {
            get => _fuelLevelAtStart;
            set => SetProperty(ref _fuelLevelAtStart, value);
        }

        /// <summary>
        /// Every read of a command property here builds a new command instance. GoBack delegates to
        /// the shared navigation handler.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public ReportTripAccident ReportAccident { get; set; }
        public DelegateCommand GroupImageCommand => new DelegateCommand(async () =>
        {
            // With ImageIndex 2, for example, the third ImageObservable's Image is turned into an
            // image source for the preview page.
            var image = Images[ImageIndex];
            await NavigationService.NavigateAsync(Modules.Dalberex_ImagePreview, new NavigationParameters
            {
                {
                    "ImagePreview", new ImagePreview
                    {
                        Image = Core.FE.XAM.Managers.ImageManager.GetImageSource(image.Image),
                        EnableEdit = false
                    }
                }
            });
            // Setting -1 after navigation completes means a later selection of the same index is a
            // real change for SetProperty, so it raises notification again.
            ImageIndex = -1;
        });
        public DelegateCommand ExteriorTripInspectionsCommand => new DelegateCommand(async () =>
        {
            // Unlike GroupImageCommand, the exterior and interior commands leave their index as it
            // was after the preview.
            var image = ExteriorInspections[ExteriorIndex].Image;

            await NavigationService.NavigateAsync(Modules.Dalberex_ImagePreview, new NavigationParameters
            {
                {
                    "ImagePreview", new ImagePreview
                    {
                        Image = Core.FE.XAM.Managers.ImageManager.GetImageSource(image),
                        EnableEdit = false
                    }
                }
            });
        });
        public DelegateCommand InteriorTripInspectionsCommand => new DelegateCommand(async () =>
        {
            var image = InteriorInspections[InteriorIndex].Image;

            await NavigationService.NavigateAsync(Modules.Dalberex_ImagePreview, new NavigationParameters
            {
                {
                    "ImagePreview", new ImagePreview
                    {
                        Image = Core.FE.XAM.Managers.ImageManager.GetImageSource(image),
                        EnableEdit = false
                    }
                }
            });
        });
        /// <summary>
        /// The handler receives this view model and produces the command through Subscribe.
        /// </summary>
        public DelegateCommand ReviewingCommand => new ReviewingCommandHandler(this).Subscribe();

        public OwnerViewingAccidentReportViewModel(ITripService tripService, IAccidentService accidentService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            AccidentService = accidentService;
        }

        /// <summary>
        /// All loading happens only on NavigationMode.New, so coming back to the page keeps the
        /// state loaded earlier. The loading indicator spans the whole method.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            if (navigationMode is NavigationMode.New)
            {
                // Each TryGetValue falls back to null when its key is missing, so any of these
                // models may be null.
                TripDrivers = parameters.TryGetValue<OwnerTripDetails>("TripDetails", out var ownerTripModel)
                    ? ownerTripModel : null;
                VehicleDetails = parameters.TryGetValue<BrowseVehicleDetails>("VehicleDetails", out var vehicleDetail)
                    ? vehicleDetail : null;
                EndTrip = parameters.TryGetValue<StartTrip>("StartTripModel", out var endTrip)
                    ? endTrip : null;
                ReportAccident = parameters.TryGetValue<ReportTripAccident>("ReportTripAccidentModel", out var reportModel)
                    ? reportModel : null;
                ReportTripAccident = parameters.TryGetValue<AccidentReport>("TripAccidentReport", out var reportTrip)
                    ? reportTrip : null;
                ServiceCenters = parameters.TryGetValue<ServiceCenters>("SelectedServiceCenter", out var center) 
                    ? center : null;
                ServiceCenterBranches = parameters.TryGetValue<ServiceCenterBranches>("SelectedServiceCenterBranch", out var branch)
                    ? branch : null;

                // With CityName X and AreaName Y the result is "X,Y" with no space. When the
                // branch or its address is missing, both parts concatenate as empty and the result
                // is ",".
                CityArea = ServiceCenterBranches?.Address?.CityName + "," + ServiceCenterBranches?.Address?.AreaName;
                // This is false when no service center was passed.
                DirectBilling = ServiceCenters?.DirectBilling ?? false;

                // When the report or its inspection list is null, the collections keep their
                // earlier values: empty inspection lists and a null Images.
                if (ReportTripAccident?.AccidentInspections != null)
                {
                    // VehicleView 1 goes to the exterior list and 0 to the interior list. Any
                    // other value appears in neither list but still in Images.
                    ExteriorInspections = ReportTripAccident.AccidentInspections.Where(a => a.VehicleView == 1).ToList();
                    InteriorInspections = ReportTripAccident.AccidentInspections.Where(a => a.VehicleView == 0).ToList();

                    // Images holds every non-null inspection from both views, in the report's
                    // order.
                    Images = ReportTripAccident.AccidentInspections
                        .Where(item => item != null)
                        .Select(item => new ImageObservable
                        {
                            Image = item.Image
                        }).ToObservableCollection();
                }

                // Maps the numeric FuelTankLevel to a localized label. A value that matches none
                // of the five cases leaves FuelLevelAtStart unchanged.
                switch (EndTrip.FuelTankLevel)
                {
                    case (int)Enums.FuelTankLevel.EmptyTank: FuelLevelAtStart = Resources.AppResource.emptyTank;
                        break;
                    case (int)Enums.FuelTankLevel.FullTank: FuelLevelAtStart = Resources.AppResource.fullTank;
                        break;
                    case (int)Enums.FuelTankLevel.HalfTank: FuelLevelAtStart = Resources.AppResource.halfTank;
                        break;
                    case (int)Enums.FuelTankLevel.QuarterTank: FuelLevelAtStart = Resources.AppResource.quarterTank;
                        break;
                    case (int)Enums.FuelTankLevel.ThreeQuartersTank: FuelLevelAtStart = Resources.AppResource.threeQuartersTank;
                        break;
                }
            }

            HideLoading();

            // Nothing above is awaited, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
