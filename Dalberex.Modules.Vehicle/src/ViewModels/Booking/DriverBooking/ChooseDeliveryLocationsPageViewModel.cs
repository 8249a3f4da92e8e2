/*
 * View model for a page where a driver picks a pickup or drop-off location for a vehicle booking,
 * by typed search, by suggestion tap, by current GPS position or by dragging the map. Each path
 * ends by setting SelectedLocation, which triggers an earnings lookup; the resulting distance and
 * price enable SetLocationCommand. That command returns the chosen address to the previous page.
 * Two one-shot flags, _isSearchLocationChanging and _isMapSpanChanging, stop programmatic changes
 * to SearchLocation and SpecialMapSpan from feeding back as a new search or a new map pick.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Messages;
using Core.FE.XAM.Models;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Exceptions;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Xamarin.Forms.Maps;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Application = Xamarin.Forms.Application;
using Position = Xamarin.Forms.Maps.Position;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;
    public sealed class ChooseDeliveryLocationsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Suggestion store keyed by PlaceId, where a null PlaceId becomes the empty string, so all
        /// entries without a PlaceId collapse into one.
        /// </summary>
        readonly SourceCache<AddressDetail, string> _locationsCache;
        readonly IExceptionHandler _exceptionHandler;
        readonly IPageDialogService _pageDialogService;
        readonly ILocationService _locationService;

        /// <summary>
        /// Bound view of _locationsCache, updated on the main thread; the UI reads it through
        /// SuggestedLocations.
        /// </summary>
        readonly ReadOnlyObservableCollection<AddressDetail> _suggestedLocations;

        /// <summary>
        /// Wires derived properties, the suggestion search pipeline and the commands; the four
        /// commands passed to RegisterNonParallelCommands also drive the busy state through
        /// NoCommandsIsExecuting.
        /// </summary>
        public ChooseDeliveryLocationsPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService, ILocationService locationService, IBookingService bookingService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _locationService = locationService;
            _locationsCache = new SourceCache<AddressDetail, string>(address => address.PlaceId ?? string.Empty);
            _locationsCache.Connect().ObserveOn(RxApp.MainThreadScheduler).Bind(out _suggestedLocations).Subscribe().DisposeWith(Disposal);
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.LocationType)
                .Select(type => type == CarDeliveryType.DropOff ? AppResource.dropOff : AppResource.choosePickupLocation)
                .ToPropertyEx(this, vm => vm.PickupScreenTitle)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.SuggestedLocations.Count)
                .Select(count => count > 0)
                .ToPropertyEx(this, vm => vm.HasSuggestedLocations)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.SelectedLocation)
                .Select(location => location != null)
                .ToPropertyEx(this, vm => vm.IsSearchLocationSelected)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.SearchLocation)
                .ToPropertyEx(this, vm => vm.EditableAddress)
                .DisposeWith(Disposal);
            // Earnings are fetched only when the selection has a valid centre and a VehicleCode is
            // known; otherwise the property becomes null, which turns IsDeliveryEnabled off and so
            // disables SetLocationCommand.
            this.WhenAnyValue(vm => vm.SelectedLocation, vm => vm.VehicleCode)
                .SelectMany(async changed => changed.Item1?.GpsArea?.Center?.IsValid == true && changed.Item2 != null
                    ? (await bookingService.CalculateEarningsForDistance(changed.Item2, changed.Item1.GpsArea.Center.Lat.Value, changed.Item1.GpsArea.Center.Lon.Value))?.Data
                    : null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDistanceAndEarnings)
                .DisposeWith(Disposal);
            // The "0.##" format drops trailing zeros, so 12.0 shows as "12" and 12.5 as "12.5"; a
            // null earnings value gives a null price.
            this.WhenAnyValue(vm => vm.SelectedDistanceAndEarnings)
                .Select(earnings => earnings?.Earnings?.ToString("0.##"))
                .ToPropertyEx(this, vm => vm.DeliveryPrice)
                .DisposeWith(Disposal);
            this.WhenAnyValue(vm => vm.SelectedDistanceAndEarnings)
                .Select(earnings => earnings != null)
                .ToPropertyEx(this, vm => vm.IsDeliveryEnabled)
                .DisposeWith(Disposal);

            UpdateSuggestedLocationsCommand = ReactiveCommand.CreateFromTask<string, IEnumerable<AddressDetail>>(ExecuteUpdateSuggestedLocationsCommand);
            UpdateSuggestedLocationsCommand.ThrownExceptions.Subscribe(Exceptions).DisposeWith(Disposal);
            // Each result replaces the whole suggestion list rather than merging, so an empty
            // result clears the list and HasSuggestedLocations turns false.
            UpdateSuggestedLocationsCommand
                .Subscribe(locations => _locationsCache.Edit(cache =>
                {
                    cache.Clear();
                    cache.AddOrUpdate(locations);
                }))
                .DisposeWith(Disposal);
            // Skip(1) ignores the value WhenAnyValue emits on subscription, so no search runs
            // before the user or code changes the text.
            this.WhenAnyValue(vm => vm.SearchLocation)
                .Skip(1)
                .InvokeCommand(UpdateSuggestedLocationsCommand)
                .DisposeWith(Disposal);

            SetLocationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSetLocationCommand,
                NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.IsDeliveryEnabled)).Select(ReactiveHelpers.CanExecuteCombiner), Exceptions);
            UseCurrentLocationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteUseCurrentLocationCommand, NoCommandsIsExecuting, Exceptions);
            AddressSelectedCommand = ReactiveHelpers.CreateCommandFromTask<AddressDetail>(ExecuteAddressSelectedCommand, NoCommandsIsExecuting, Exceptions);
            // Map moves can always trigger this command, because it is neither gated on other
            // commands nor registered as non-parallel.
            MapSpanSelectedCommand = ReactiveHelpers.CreateCommandFromTask<Plugin.Geolocator.Abstractions.Position>(ExecuteMapSpanSelectedCommand, Observable.Return(true), Exceptions);
            XCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteXCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(SetLocationCommand.IsExecuting, UseCurrentLocationCommand.IsExecuting, AddressSelectedCommand.IsExecuting, XCommand.IsExecuting);
        }


        [Reactive]
        public CarDeliveryType LocationType { get; set; }

        [ObservableAsProperty]
        public string PickupScreenTitle { get; }

        [Reactive]
        public string VehicleCode { get; set; }

        [Reactive]
        public string SearchLocation { get; set; }

        [Reactive]
        public MapSpan SpecialMapSpan { get; set; }

        [Reactive]
        public bool UseLocationForBothPickupAndDropOff { get; set; }

        [ObservableAsProperty]
        public bool HasSuggestedLocations { get; }

        [ObservableAsProperty]
        public DistanceAndEarnings SelectedDistanceAndEarnings { get; }

        [ObservableAsProperty]
        public string DeliveryPrice { get; }

        [ObservableAsProperty]
        public bool IsDeliveryEnabled { get; }

        [Reactive]
        public LocationSearchCriteria SelectedLocation { get; set; }

        [ObservableAsProperty]
        public bool IsSearchLocationSelected { get; }
        [ObservableAsProperty]
        public string EditableAddress { get; }

        [Reactive]
        public string BuildingNumber { get; set; }

        [Reactive]
        public string StreetNumber { get; set; }

        public ReadOnlyObservableCollection<AddressDetail> SuggestedLocations => _suggestedLocations;

        DelegateCommand _changeLocationUsageForBothPickupAndDropOff;
        /// <summary>
        /// Created lazily on first access and then reused; it only flips the flag that makes
        /// SetLocationCommand report CarDeliveryType.Both.
        /// </summary>
        public DelegateCommand ChangeLocationUsageForBothPickupAndDropOff => _changeLocationUsageForBothPickupAndDropOff ?? (_changeLocationUsageForBothPickupAndDropOff = new DelegateCommand(() =>
        {
            UseLocationForBothPickupAndDropOff = !UseLocationForBothPickupAndDropOff;
        }));
        public ReactiveCommand<string, IEnumerable<AddressDetail>> UpdateSuggestedLocationsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SetLocationCommand { get; set; }
        public ReactiveCommand<Unit, Unit> UseCurrentLocationCommand { get; set; }

        public ReactiveCommand<AddressDetail, Unit> AddressSelectedCommand { get; set; }
        public ReactiveCommand<Plugin.Geolocator.Abstractions.Position, Unit> MapSpanSelectedCommand { get; }

        public ReactiveCommand<Unit, Unit> XCommand { get; set; }

        /// <summary>
        /// One-shot flag set just before code assigns SearchLocation, so the resulting suggestion
        /// update reuses the current list instead of searching;
        /// ExecuteUpdateSuggestedLocationsCommand clears it.
        /// </summary>
        bool _isSearchLocationChanging;
        /// <summary>
        /// One-shot flag set just before code assigns SpecialMapSpan, so the next map event is
        /// ignored instead of being geocoded; ExecuteMapSpanSelectedCommand clears it.
        /// </summary>
        bool _isMapSpanChanging;

        async Task<IEnumerable<AddressDetail>> ExecuteUpdateSuggestedLocationsCommand(string searchLocation)
        {
            // Text that is blank or shorter than three characters yields an empty list, which
            // clears the suggestions; for example, "ab" returns nothing and "abc" searches.
            if (string.IsNullOrWhiteSpace(searchLocation) || searchLocation.Length < 3)
                return Enumerable.Empty<AddressDetail>();
            if (!_isSearchLocationChanging)
            {
                // The query text comes from the SearchLocation property, limited to ten results in
                // the culture manager's current country.
                var suggestedLocations = await _locationService.Search(new SearchQuery
                {
                    Query = SearchLocation,
                    Limit = 10,
                    Country = CultureManager.CurrentCountryIso2
                });
                return suggestedLocations;
            }
            // For a programmatic text change, the flag is reset and the cached items are returned
            // unchanged; the subscriber then clears and re-adds the same items.
            _isSearchLocationChanging = false;
            return _locationsCache.Items;
        }

        async Task ExecuteUseCurrentLocationCommand()
        {
            var addressResponse = await GpsService.GetCurrentAddressUsingGoogle(false);
            // Any of these response types counts as failure: the user is alerted, the selection is
            // cleared and the map falls back to the DefaultLocation application resource.
            if (addressResponse.ResponseType is ResponseType.OutsideDevelopmentCountry or ResponseType.UnableToDetectLocation or ResponseType.NoAddressFound or ResponseType.ServiceInudstry)
            {
                await _pageDialogService.DisplayAlertAsync(null, AppResource.unableToGetAddress, Core.FE.XAM.Resources.AppResource.ok);
                SelectedLocation = null;
                // The flag is set before the span changes so the map event this causes is not
                // taken as a user pick.
                _isMapSpanChanging = true;
                SpecialMapSpan = (MapSpan)Application.Current.Resources["DefaultLocation"];
                return;
            }

            SelectedLocation = new LocationSearchCriteria(addressResponse){IsCurrentLocation = true};

            // The address text is written with the flag set so it does not start a new search;
            // street and building number are both filled from FeatureName.
            _isSearchLocationChanging = true;
            SearchLocation = SelectedLocation.GpsArea.DetailsShown;
            StreetNumber = SelectedLocation.GpsArea.FeatureName;
            BuildingNumber = SelectedLocation.GpsArea.FeatureName;

            _isMapSpanChanging = true;
            // Centres the map 3 km wide around the address; a missing centre coordinate falls back
            // to 0.
            SpecialMapSpan = MapSpan.FromCenterAndRadius(new Position(SelectedLocation.GpsArea.Center?.Lat ?? 0, SelectedLocation.GpsArea.Center?.Lon ?? 0), Distance.FromKilometers(3));
        }

        async Task ExecuteAddressSelectedCommand(AddressDetail selectedAddressDetail)
        {
            // A suggestion without a PlaceId is ignored entirely, leaving the current selection
            // and map unchanged.
            if (!string.IsNullOrWhiteSpace(selectedAddressDetail.PlaceId))
            {
                var addressResponse = await GpsService.GetAddressFromPlaceId(selectedAddressDetail.PlaceId);
                if (addressResponse != null)
                {
                    if (addressResponse.ResponseType is not (ResponseType.OutsideDevelopmentCountry or ResponseType.UnableToDetectLocation or ResponseType.NoAddressFound or ResponseType.ServiceInudstry))
                    {
                        SelectedLocation = new LocationSearchCriteria(addressResponse){IsCurrentLocation = false};

                        // Clearing the suggestions hides the list; because the cache is now empty,
                        // the programmatic SearchLocation change below leaves it empty too.
                        _locationsCache.Clear();
                        

                        _isSearchLocationChanging = true;
                        SearchLocation = SelectedLocation.GpsArea.DetailsShown;
                        StreetNumber = SelectedLocation.GpsArea.FeatureName;
                        BuildingNumber = SelectedLocation.GpsArea.FeatureName;

                        _isMapSpanChanging = true;
                        SpecialMapSpan = MapSpan.FromCenterAndRadius(new Position(SelectedLocation.GpsArea.Center?.Lat ?? 0, SelectedLocation.GpsArea.Center?.Lon ?? 0), Distance.FromKilometers(3));
                        return;
                    }
                }
                // Reached when the place lookup returns null or a failure type: suggestions and
                // selection are cleared and the map resets to DefaultLocation.
                _locationsCache.Clear();
                SelectedLocation = null;
                _isMapSpanChanging = true;
                SpecialMapSpan = (MapSpan)Application.Current.Resources["DefaultLocation"];
            }
        }

        async Task ExecuteMapSpanSelectedCommand(Plugin.Geolocator.Abstractions.Position position)
        {
            // Swallows the single map event caused by code moving the map, and re-arms for the
            // next user move.
            if (_isMapSpanChanging)
            {
                _isMapSpanChanging = false;
                return;
            }
            if (position == null)
            {
                SelectedLocation = null;
                return;
            }

            // Reverse-geocodes the map position; the map itself is not moved again here, so
            // _isMapSpanChanging stays unset.
            var addressResponse = await GpsService.GetAddressFromLocationUsingGoogle(position);
            if (addressResponse.ResponseType is not (ResponseType.OutsideDevelopmentCountry or ResponseType.UnableToDetectLocation or ResponseType.NoAddressFound or ResponseType.ServiceInudstry))
            {
                SelectedLocation = new LocationSearchCriteria(addressResponse){IsCurrentLocation = false};

                _isSearchLocationChanging = true;
                SearchLocation = SelectedLocation.GpsArea.DetailsShown;
                StreetNumber = SelectedLocation.GpsArea.FeatureName;
                BuildingNumber = SelectedLocation.GpsArea.FeatureName;
            }
            else
            {
                // On failure the typed address text is left as it was, but the selection and
                // number fields are cleared, which disables SetLocationCommand through the
                // earnings chain.
                SelectedLocation = null;
                StreetNumber = null;
                BuildingNumber = null;
            }
        }

        async Task ExecuteSetLocationCommand()
        {
            // SelectedDistanceAndEarnings is non-null whenever this command can run, because
            // IsDeliveryEnabled gates it; coordinates come from the map span centre, not from
            // SelectedLocation.
            var deliveryLocation = new DeliveryLocation()
            {
                Distance = SelectedDistanceAndEarnings.Distance.GetValueOrDefault(),
                DeliveryPrice = SelectedDistanceAndEarnings.Earnings.GetValueOrDefault(),
                Longitude = SpecialMapSpan?.Center.Longitude ?? 0,
                Latitude = SpecialMapSpan?.Center.Latitude ?? 0,

                AddressDetails = SearchLocation,
                EditableAddress = EditableAddress,
                StreetNumber = StreetNumber,
                BuildingNumber = BuildingNumber
            };

            // LocationType is sent back as an int, and becomes CarDeliveryType.Both when the user
            // chose to use the location for both pickup and drop-off.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {"LocationType", (int) (UseLocationForBothPickupAndDropOff ? CarDeliveryType.Both : LocationType) },
                {"DeliveryLocation", deliveryLocation }
            });
        }

        Task ExecuteXCommand()
        {
            // Clearing SearchLocation triggers an update with null text, which empties the
            // suggestion list.
            SelectedLocation = null;
            SearchLocation = null;
            return Task.CompletedTask;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // LocationType and VehicleCode must be present for the page title and the earnings
            // lookup; if either is missing, the default or the earlier value stays.
            if (parameters.TryGetValue("LocationType", out int locationType))
            {
                LocationType = (CarDeliveryType)locationType;
            }

            if (parameters.TryGetValue("VehicleCode", out string vehicleCode))
            {
                VehicleCode = vehicleCode;
            }

            // A previously chosen location is restored into the text fields and map with both
            // flags set, so no search or reverse geocoding runs; SelectedLocation is not set, so
            // no earnings are fetched until a new pick.
            if (parameters.TryGetValue("SelectedLocation", out DeliveryLocation deliveryLocation))
            {
                if (deliveryLocation != null)
                {

                    _isSearchLocationChanging = true;
                    SearchLocation = deliveryLocation.AddressDetails;
                    StreetNumber = deliveryLocation.StreetNumber ?? null;
                    BuildingNumber = deliveryLocation.BuildingNumber ?? null;

                    _isMapSpanChanging = true;
                    SpecialMapSpan = MapSpan.FromCenterAndRadius(new Position(deliveryLocation.Latitude ?? 0, deliveryLocation.Longitude ?? 0), Distance.FromKilometers(3));
                }
                else await UseCurrentLocationCommand.Execute();
            }
            else await UseCurrentLocationCommand.Execute();
        }
    }
}
