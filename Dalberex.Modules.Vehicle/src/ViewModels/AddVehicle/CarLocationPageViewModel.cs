/*
 * Lets the user choose where a car is: typed text in SearchQuery feeds address suggestions through
 * a subscribed command handler, and picking a suggestion resolves it into SelectedLocation and
 * GpsArea. Each GpsArea assignment is broadcast under "AddressLoc", and the map can instead be
 * reverse-geocoded from its centre and handed back to the previous page under "Address". Back
 * navigation restores the location from that "Address" parameter or else from the device's current
 * position. Every code-driven SearchQuery write is bracketed by lowering and restoring
 * SearchQueryChangedByUser.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using INavigationParameters = Prism.Navigation.INavigationParameters;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class CarLocationPageViewModel : PageViewModel
    {
        /// <summary>
        /// Public so code holding this view model, such as the handler that receives it, can reach
        /// the location service.
        /// </summary>
        public readonly ILocationService LocationService;
        private ObservableCollection<AddressDetail> _suggestedLocations;

        public ObservableCollection<AddressDetail> SuggestedLocations
        {
            get => _suggestedLocations;
            set => SetProperty(ref _suggestedLocations, value);
        }
        
        public Country DefaultCountry { get; }

        private string _searchQuery;
        
        public string SearchQuery
        {
            get => _searchQuery;
            set => SetProperty(ref _searchQuery, value);
        }

        /// <summary>
        /// Starts as an empty criteria object so SetExactLocationCommand can write into it before
        /// any address has been chosen.
        /// </summary>
        public LocationSearchCriteria SelectedLocation { get; set; } = new();

        private GpsArea _gpsArea;
        public GpsArea GpsArea
        {
            get => _gpsArea;
            // No SetProperty here, so no property-changed event is raised; instead each
            // assignment, null included, is sent as an "AddressLoc" message.
            set
            {
                _gpsArea = value;
                MessagingCenter.Send(this, "AddressLoc", GpsArea);
            }
        }

        private bool _showMap;

        public bool ShowMap
        {
            get => _showMap;
            set => SetProperty(ref _showMap, value);
        }

        /// <summary>
        /// True by default and lowered only while this class itself sets SearchQuery from a
        /// resolved address.
        /// </summary>
        public bool SearchQueryChangedByUser { get; set; } = true;
        
        public CarLocationPageViewModel(ILocationService locationService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            LocationService = locationService;
            SuggestedLocations = new ObservableCollection<AddressDetail>();
            // Read once from the shared state manager; the as cast yields null if the item is
            // missing or not a Country.
            DefaultCountry = Singleton<StateManager>.Instance.GetItem("Country") as Country;
        }
        
        public DelegateCommand GoBack => new DelegateCommand(async () => await NavigationService.GoBackAsync());

        private DelegateCommand _updateSuggestedLocationsCommand;
        /// <summary>
        /// Unlike the other commands, which build a new instance on every read, this one is cached
        /// with ??= so the handler is created and subscribed once.
        /// </summary>
        public DelegateCommand UpdateSuggestedLocationsCommand => _updateSuggestedLocationsCommand ??= new UpdateSuggestedLocationsCommandHandler(this).Subscribe();

        public DelegateCommand<AddressDetail> AddressSelectedCommand => new DelegateCommand<AddressDetail>(async (address) =>
        {
            // Set before the await, so the map is shown even when the place lookup returns null.
            ShowMap = true;
            await GetAddressFromPlace(address.PlaceId);
        });

        private async Task GetAddressFromPlace(string placeId)
        {
            GpsAddressResponse googlePlacesDetailsResponse = await GpsService.GetAddressFromPlaceId(placeId);

            // A null response leaves the previous selection, suggestions and query as they were.
            if (googlePlacesDetailsResponse != null)
            {
                SelectedLocation = new LocationSearchCriteria(googlePlacesDetailsResponse);
                GpsArea = SelectedLocation.GpsArea;
                SelectedLocation.IsCurrentLocation = false;
                // A fresh empty collection replaces the suggestions, so the setter raises a change
                // and the list empties.
                SuggestedLocations = new ObservableCollection<AddressDetail>();
                SearchQueryChangedByUser = false;
                SearchQuery = SelectedLocation.GpsArea.AddressDetail;
                SearchQueryChangedByUser = true;
            }
        }

        public DelegateCommand<CarLocationPageViewModel> OpenMapCommand => new DelegateCommand<CarLocationPageViewModel>(vm => 
        {
            ShowMap = true;
            // Resends the current area so the map receives it again even though GpsArea itself has
            // not changed.
            MessagingCenter.Send(this, "AddressLoc", GpsArea);
        });
        
        public DelegateCommand<MapSpan> SetExactLocationCommand => new DelegateCommand<MapSpan>(async mapSpan =>
        {
            if (mapSpan == null)
            {
                // A null span exits before ShowLoading, so no loading indicator is left showing.
                return;
            }
            
            ShowLoading();
 
            var position = new Plugin.Geolocator.Abstractions.Position(mapSpan.Center.Latitude, mapSpan.Center.Longitude);

            GpsAddressResponse googlePlacesDetailsResponse = await GpsService.GetAddressFromLocationUsingGoogle(position);

            SelectedLocation.IsCurrentLocation = false;
            SelectedLocation.SetGpsAreaFromGpsAddressResponse(googlePlacesDetailsResponse);
            SearchQueryChangedByUser = false;
            SearchQuery = SelectedLocation.GpsArea.DetailsShown;
            SearchQueryChangedByUser = true;
            // Returns the updated criteria under "Address", the key OnNavigation looks for when
            // navigating back.
            await NavigationService.GoBackAsync(new NavigationParameters { { "Address", SelectedLocation} });
        });

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();
            // Only back navigation changes state; any other mode just shows and hides the loading
            // indicator.
            if (navigationMode == NavigationMode.Back)
            {
                if (parameters.ContainsKey("Address"))
                {
                    SelectedLocation = (LocationSearchCriteria)parameters["Address"];
                    GpsArea = SelectedLocation.GpsArea;
                    SearchQueryChangedByUser = false;
                    SearchQuery = SelectedLocation.GpsArea.AddressDetail;
                    SearchQueryChangedByUser = true;
                }
                else
                {
                    // No "Address" parameter means the user came back without choosing a spot, so
                    // the device's current address is looked up instead.
                    GpsAddressResponse googlePlacesDetailsResponse = await GpsService.GetCurrentAddressUsingGoogle(false);
                    SelectedLocation = new LocationSearchCriteria(googlePlacesDetailsResponse);
                    GpsArea = SelectedLocation.GpsArea;
                    SearchQueryChangedByUser = false;
                    SearchQuery = SelectedLocation.GpsArea.AddressDetail;
                    SearchQueryChangedByUser = true;
                }
            }

            HideLoading();
        }
        
    }
}
