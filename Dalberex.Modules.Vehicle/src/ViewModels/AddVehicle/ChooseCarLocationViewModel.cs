/*
 * Drives a car-location picker. The user types an address, gets up to five suggestions from the
 * location service, and picks one to resolve its details and center the map. A city and an area
 * are also chosen from lookup data and checked by required-value validation commands.
 * SearchLocation doubles as the search trigger, and SetSearchText changes it from code without
 * starting a search by toggling _searchChangedByUser. On a new navigation, OnNavigation loads the
 * city-area lookup and pre-fills location, city and area from the parameters. SetLocation picks
 * its handler by whether any vehicles were passed in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class ChooseCarLocationViewModel : PageViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ILookups _lookups;
        /// <summary>
        /// Each search and each clear replaces the collection rather than changing it, so the
        /// setter also refreshes HasSuggestedLocations.
        /// </summary>
        private ObservableCollection<AddressDetail> _suggestedLocations = new ObservableCollection<AddressDetail>();
        private List<CityAreas> _cityAreas;
        private List<Area> _areas;
        private CityAreas _selectedCityArea;
        private Area _selectedArea;
        private string _searchLocation;
        private MapSpan _specialMapSpan;
        /// <summary>
        /// True while the user is typing. SetSearchText clears it around programmatic updates so
        /// that the SearchLocation setter skips searching.
        /// </summary>
        private bool _searchChangedByUser = true;

        public ChooseCarLocationViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ILocationService locationService,
            ILookups lookups, IPermissionHandler permissionHandler, IVehicleService vehicleService)
            : base(navigationService, pageDialogService)
        {
            _locationService = locationService;
            _lookups = lookups;
            PermissionHandler = permissionHandler;
            VehicleService = vehicleService;
            // Read from shared state once, at construction. If no Country item is stored this is
            // null, and searches then go out without a country code.
            DefaultCountry = Singleton<StateManager>.Instance.GetItem("Country") as Country;
            SelectedCountry = DefaultCountry;
            // Property initializers run before this body, so Address, SelectedCityValue and
            // SelectedAreaValue already exist when they are handed to the validation commands.
            ValidateAddressCommand = new RequiredValidationCommand<string>(Address, AppResource.confirmAddress);
            ValidateCityCommand = new RequiredValidationCommand<string>(SelectedCityValue, AppResource.city);
            ValidateAreaCommand = new RequiredValidationCommand<string>(SelectedAreaValue, AppResource.area);
        }

        public IPermissionHandler PermissionHandler { get; }

        public IVehicleService VehicleService { get; }

        public Country DefaultCountry { get; }

        public Country SelectedCountry { get; set; }

        /// <summary>
        /// Stays empty unless OnNavigation receives a "Vehicles" parameter. Whether it has any
        /// items decides which handler SetLocation builds.
        /// </summary>
        public IEnumerable<Models.AddVehicle.AddVehicle> GpsVehicles { get; private set; } = Enumerable.Empty<Models.AddVehicle.AddVehicle>();

        public LocationSearchCriteria SelectedLocation { get; set; } = new LocationSearchCriteria();

        /// <summary>
        /// The null-conditional chain yields null when no location or GPS area is set;
        /// MunicipalitySubdivision below works the same way.
        /// </summary>
        public string CountrySubdivision => SelectedLocation?.GpsArea?.CountrySubdivision;

        public string MunicipalitySubdivision => SelectedLocation?.GpsArea?.MunicipalitySubdivision;

        public ValidatableObject<string> Address { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> SelectedCityValue { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> SelectedAreaValue { get; } = new ValidatableObject<string>();

        public DelegateCommand ValidateAddressCommand { get; }

        public DelegateCommand ValidateCityCommand { get; }

        public DelegateCommand ValidateAreaCommand { get; }

        public ObservableCollection<AddressDetail> SuggestedLocations
        {
            get => _suggestedLocations;
            set
            {
                SetProperty(ref _suggestedLocations, value);
                RaisePropertyChanged(nameof(HasSuggestedLocations));
            }
        }

        /// <summary>
        /// False both when the collection is null and when it is empty.
        /// </summary>
        public bool HasSuggestedLocations => SuggestedLocations?.Count > 0;

        public bool IsSearchLocationSelected => true;

        public string SearchLocation
        {
            get => _searchLocation;
            set
            {
                SetProperty(ref _searchLocation, value);
                // The search task is discarded rather than awaited, so the setter returns at once
                // and suggestions arrive later.
                if (_searchChangedByUser)
                {
                    _ = SearchAsync(value);
                }
            }
        }

        public MapSpan SpecialMapSpan
        {
            get => _specialMapSpan;
            set => SetProperty(ref _specialMapSpan, value);
        }

        public List<CityAreas> CityAreas
        {
            get => _cityAreas;
            set => SetProperty(ref _cityAreas, value);
        }

        public List<Area> Areas
        {
            get => _areas;
            set => SetProperty(ref _areas, value);
        }

        public CityAreas SelectedCityArea
        {
            get => _selectedCityArea;
            set
            {
                SetProperty(ref _selectedCityArea, value);
                // Copies the name into the validatable value that ValidateCityCommand checks.
                // Clearing the city sets it to null. SelectedArea does the same for the area.
                SelectedCityValue.Value = value?.Name;
            }
        }

        public Area SelectedArea
        {
            get => _selectedArea;
            set
            {
                SetProperty(ref _selectedArea, value);
                SelectedAreaValue.Value = value?.Name;
            }
        }

        public DelegateCommand GoBack => new DelegateCommand(async () => await NavigationService.GoBackAsync());

        /// <summary>
        /// Empties the search box without starting a search, then drops all suggestions.
        /// </summary>
        public DelegateCommand XCommand => new DelegateCommand(() =>
        {
            SetSearchText(string.Empty);
            SuggestedLocations = new ObservableCollection<AddressDetail>();
        });

        /// <summary>
        /// Each read of these properties builds a new handler and command around this view model.
        /// </summary>
        public DelegateCommand SelectedCityCommand => new SelectedCityCommandHandler(this).Subscribe();

        public DelegateCommand SelectedAreaCommand => new SelectedAreaCommandHandler(this).Subscribe();

        public DelegateCommand UseCurrentLocationCommand => new SelectedLocationCommandHandler(this).Subscribe();

        /// <summary>
        /// Evaluated on every read. Any GPS vehicles mean the GPS-update handler is used; none
        /// means the location and address are saved instead.
        /// </summary>
        public DelegateCommand SetLocation => GpsVehicles.Any()
            ? new UpdateVehicleGpsCommandHandler(this).Subscribe()
            : new SaveLocationAndAddressCommandHandler(this).Subscribe();

        public DelegateCommand<AddressDetail> AddressSelectedCommand => new DelegateCommand<AddressDetail>(async address =>
        {
            // A null address or null place details leave all state unchanged.
            if (address is null)
            {
                return;
            }

            var details = await GpsService.GetAddressFromPlaceId(address.PlaceId);
            if (details is null)
            {
                return;
            }

            SelectedLocation = new LocationSearchCriteria(details) { IsCurrentLocation = false };
            SuggestedLocations = new ObservableCollection<AddressDetail>();
            // Set through SetSearchText so that showing the chosen address does not start another
            // search.
            SetSearchText(SelectedLocation.GpsArea?.AddressDetail);
            Address.Value = SelectedLocation.GpsArea?.AddressDetail;
            var center = SelectedLocation.GpsArea?.Center;
            // The map moves only when both coordinates exist, and the span is a 1 km radius around
            // the center.
            if (center?.Lat != null && center.Lon != null)
            {
                SpecialMapSpan = MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(center.Lat.Value, center.Lon.Value), Distance.FromKilometers(1));
            }
        });

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // Only a new navigation loads data. Coming back from another page keeps the current
            // selections.
            if (mode != NavigationMode.New)
            {
                return;
            }

            ShowLoading();
            try
            {
                // A null response or null data becomes an empty list, so the FirstOrDefault
                // lookups below still run.
                CityAreas = (await _lookups.GetCitiesAreas())?.Data ?? new List<CityAreas>();
                if (parameters == null)
                {
                    // Returning here still runs the finally block, so the loading indicator is
                    // hidden.
                    return;
                }

                if (parameters.TryGetValue("Vehicles", out IEnumerable<Models.AddVehicle.AddVehicle> vehicles))
                {
                    GpsVehicles = vehicles;
                }

                if (parameters.TryGetValue("SelectedLocation", out Models.AddVehicle.Address address) && address != null)
                {
                    SelectedLocation = new LocationSearchCriteria(address.GpsArea, false);
                    Address.Value = address.Details;
                    SetSearchText(address.Details);
                }

                // A missing CityCode yields null. If no city matches, SelectedCityArea is null,
                // Areas becomes empty, and SelectedArea ends up null.
                var cityCode = parameters.GetValue<string>("CityCode");
                SelectedCityArea = CityAreas.FirstOrDefault(city => city.CityCode == cityCode);
                // The area list always comes from the city just selected, so the area lookup below
                // only searches that city's areas.
                Areas = SelectedCityArea?.Areas ?? new List<Area>();
                var areaCode = parameters.GetValue<string>("AreaCode");
                SelectedArea = Areas.FirstOrDefault(area => area.AreaCode == areaCode);
            }
            finally
            {
                HideLoading();
            }
        }

        private void SetSearchText(string text)
        {
            // The flag is set false only for the duration of the assignment, so the setter sees it
            // and does not call SearchAsync.
            _searchChangedByUser = false;
            SearchLocation = text;
            _searchChangedByUser = true;
        }

        private async Task SearchAsync(string query)
        {
            // Blank or whitespace queries do not search, and they leave the previous suggestions
            // in place.
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }

            // At most five results are requested, filtered by the default country's code when one
            // is known.
            var results = await _locationService.Search(new SearchQuery { Query = query, Limit = 5, Country = DefaultCountry?.CountryCode });
            // Null results give an empty collection. Assigning through the property updates
            // HasSuggestedLocations.
            SuggestedLocations = new ObservableCollection<AddressDetail>(results ?? Enumerable.Empty<AddressDetail>());
        }
    }
}
