/*
 * Command handlers and helpers for the vehicle browse page. Most filter commands follow one
 * pattern: clone the current VehicleSearchFilters, change the clone, assign it back, then run
 * RefreshVehiclesCommand, which loads page 1. Load-more requests the next page, and _pageNumber,
 * updated after each load, decides whether list results replace or extend the DynamicData cache
 * and whether the map region is recomputed. Guest-like roles skip the overlay, cart, trip and
 * rating checks. Location results, flexible-date flags and the carousel selection are kept in step
 * with the current filters and latest results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Events;
using Dalberex.Common.Events.Models;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Specs;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Services;
using Dalberex.Modules.Identity.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using DynamicData;
using Xamarin.Forms.Maps;
using GeoPosition = Dalberex.Common.Models.Address.Position;
using LocationBoundary = Dalberex.Common.Models.Address.LocationBoundary;
using MapPosition = Xamarin.Forms.Maps.Position;
using Role = Dalberex.Common.Enums.UserRole;
using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel
    {
        private bool _isPageActive;
        private bool _isOpenedFromDeeplink;
        /// <summary>
        /// Set by ApplyStartLocationResult when a new GPS position arrives while the page is not
        /// active.
        /// </summary>
        private bool _isLocationReloadNeeded;
        private bool _isLocationRefreshedOnBack;
        private bool _isVehicleFilterOrSortApplied;
        private bool _isPricingFilterApplied;
        /// <summary>
        /// ExecuteViewMapCommand restores _mapSpan onto the map only once this is true.
        /// </summary>
        private bool _mapSpanInitialized;
        private MapSpan _mapSpan;
        private MapSpan _newMapSpan;
        /// <summary>
        /// This is the last page number actually loaded. LoadVehiclesPage changes it only after a
        /// request returns.
        /// </summary>
        private int _pageNumber = 1;

        public BrowseMapViewModel VehicleMapPageVm { get; } = new BrowseMapViewModel();

        [ObservableAsProperty]
        public string SearchDates { get; }

        /// <summary>
        /// A null role counts as a guest, so guest checks apply until
        /// ExecuteGetUserDocumentsStatusCommand has read the settings.
        /// </summary>
        private bool IsGuestRole => UserRole is null or Role.Guest or Role.GuestOwner or Role.EmailNotVerified;

        private Task ExecuteGoBackCommand() => NavigationService.GoBackAsync();

        /// <summary>
        /// The three overlays are shown strictly one after another, because each awaits the
        /// previous one's dismissal.
        /// </summary>
        private async Task ExecuteDisplayOverlaysCommand()
        {
            if (IsGuestRole)
            {
                return;
            }

            await ShowOverlayOnce("IsBrowseTripsPendingOverlayShowPrev", tcs => _tripsPendingOverlayTcs = tcs, () => IsTripsPendingOverlayVisible = true);
            await ShowOverlayOnce("IsBrowseTripsAcceptedOverlayShowPrev", tcs => _tripsAcceptedOverlayTcs = tcs, () => IsTripsAcceptedOverlayVisible = true);
            await ShowOverlayOnce("IsBrowseTripsUpcomingOverlayShowPrev", tcs => _tripsUpcomingOverlayTcs = tcs, () => IsTripsUpcomingOverlayVisible = true);
        }

        /// <summary>
        /// The completion source is handed to a caller-held field so that dismissing the overlay
        /// can complete it. This method waits for that completion, and the three overlay calls run
        /// in sequence.
        /// </summary>
        private async Task ShowOverlayOnce(string key, Action<TaskCompletionSource<bool>> keepTcs, Action show)
        {
            if (await _storageManager.GetItemAsync<bool?>(key) == true)
            {
                return;
            }

            var tcs = new TaskCompletionSource<bool>();
            keepTcs(tcs);
            show();
            await tcs.Task;
            // The "shown" flag is persisted only after the overlay is dismissed, so an overlay
            // that was never dismissed appears again on a later visit.
            await _storageManager.SetItemAsync(key, (bool?)true, true);
        }

        /// <summary>
        /// Guest-like roles get a null cart without calling the cart manager.
        /// </summary>
        private async Task<Cart> ExecuteCheckCartCommand() => IsGuestRole ? null : await _cartManager.GetCartItems();

        private async Task<bool> ExecuteCheckOngoingTripCommand()
        {
            if (IsGuestRole)
            {
                return false;
            }

            // This requests page 1 with a page size of 1 filtered to ongoing trips, which only
            // answers whether at least one exists.
            var response = await _tripService.GetMyDriverTrips(
                TripsCriteria.CreateTripCriteria(1, 1, statusCodes: new List<int> { (int)TripStatus.Ongoing }));
            return response?.Data?.Count > 0;
        }

        private async Task ExecuteCheckUnratedTripsCommand()
        {
            if (_isRatingAttempted || IsGuestRole)
            {
                return;
            }

            // The flag is set before any request, so this check runs at most once per view model,
            // even if the requests fail or return nothing.
            _isRatingAttempted = true;
            var trips = await _tripService.GetMyDriverTrips(
                TripsCriteria.CreateTripCriteria(1, 1, statusCodes: new List<int> { (int)TripStatus.Completed }));
            // Only the first completed trip returned by the service is considered. It is skipped
            // when both the vehicle and the owner are already rated.
            var trip = trips?.Data?.FirstOrDefault();
            if (trip == null || (trip.VehicleRated && trip.OwnerRated))
            {
                return;
            }

            var details = (await _tripService.DriverTripDetails(trip.TripCode))?.Data;
            if (details == null)
            {
                return;
            }

            var parameters = new NavigationParameters { { "DriverTripDetails", details } };
            // Both popups receive the same trip details. The car rating popup comes first, then
            // the owner rating popup, each only if that rating is missing.
            if (!details.VehicleRated)
            {
                await _popUpService.ShowResultPopUpAsync<bool?>("Rating_DriverRateCar", parameters);
            }

            if (!details.OwnerRated)
            {
                await _popUpService.ShowResultPopUpAsync<bool?>("Rating_Rating", parameters);
            }
        }

        private async Task<UserVerificationStatus> ExecuteGetUserDocumentsStatusCommand()
        {
            var userSettings = await _userSettingsManager.GetSettings();
            // UserRole is refreshed from settings here, which IsGuestRole and the other guest
            // checks depend on.
            UserRole = userSettings.UserRole;
            if (IsGuestRole)
            {
                // Guest-like roles are reported as fully complete, so no verification prompts are
                // driven for them.
                return new UserVerificationStatus { IsOwnerOptionalStepCompleted = true, IsUserOptionalStepCompleted = true, AllDocumentsStepCompletedPercent = 1 };
            }

            var (profileImage, identification, drivingLicense, payment) =
                await UserDocumentStatusCalculator.GetRequiredActionsStatusesAsync(userSettings, _creditCardService);
            var required = new[] { profileImage, identification, drivingLicense, payment };
            return new UserVerificationStatus
            {
                IsProfileImageRequired = profileImage,
                IsIdentificationDocumentRequired = identification,
                IsDriversLicenseRequired = drivingLicense,
                IsPaymentRequired = payment,
                IsExtraAvailable = userSettings.IsExtraAvailable,
                IsUserOptionalStepCompleted = !required.Any(x => x),
                IsOwnerOptionalStepCompleted = !userSettings.IsExtraAvailable,
                AllDocumentsStepCompletedPercent = required.Count(x => !x) / (double)required.Length,
            };
        }

        private async Task<SeasonalPriceInfo> ExecuteCheckPriceBoostCommand()
        {
            var dates = VehicleSearchFilters?.BookingDates;
            // Missing booking dates are sent as empty strings by ToServerDate.
            var response = await _paymentService.GetSeasonalPriceVehicle(ToServerDate(dates?.StartDate), ToServerDate(dates?.EndDate));
            return response?.Data ?? new SeasonalPriceInfo();
        }

        private Task ExecuteOpenGetApprovedScreenCommand() => NavigationService.NavigateAsync("Identity_GetApproved");

        private Task ExecuteOpenGetExtraScreenCommand() => NavigationService.NavigateAsync("Identity_ExtraInfo");

        private Task ExecuteOpenChooseLocationPageCommand()
        {
            // The flag is set before navigating so that code running on return can tell that a
            // location search was opened.
            _isLocationRefreshedOnBack = true;
            return NavigationService.NavigateAsync(C.SEARCH_LOCATIONS_PAGE, new NavigationParameters
            {
                { "IsCurrentLocation", VehicleSearchFilters?.IsCurrentLocation == true },
                { "LocationSearchCriteria", new LocationSearchCriteria { GpsArea = VehicleSearchFilters?.GpsArea, IsCurrentLocation = VehicleSearchFilters?.IsCurrentLocation == true } },
            });
        }

        private async Task ExecuteOpenLocationAndCalendarCommand()
        {
            var filters = CloneFilters();
            var parameters = new NavigationParameters
            {
                { "IsCurrentLocation", filters.IsCurrentLocation == true },
                { "LocationSearchCriteria", new LocationSearchCriteria { GpsArea = filters.GpsArea, IsCurrentLocation = filters.IsCurrentLocation == true } },
            };
            if (filters.BookingDates?.StartDate is { } start && filters.BookingDates.EndDate is { } end)
            {
                parameters.Add("BookingDatesRange", new SelectionRange(start, end));
            }

            var result = await _popUpService.ShowResultPopUpAsync<(bool IsCurrentLocation, GpsArea GpsArea, SelectionRange BookingDatesRange)?>(
                $"Vehicle_{C.SEARCH_LOCATION_AND_DATES_KEY}", parameters);
            // A null result means the popup was dismissed without a choice, and the filters are
            // left untouched.
            if (result is not { } picked)
            {
                return;
            }

            // An invalid picked range clears the booking dates. Any change of dates, including
            // clearing them, also resets the flexible-search settings.
            var newDates = picked.BookingDatesRange.IsValid() ? picked.BookingDatesRange.ToDalberexBookingDate() : null;
            if (!Equals(newDates, filters.BookingDates))
            {
                filters.FlexibleSearch = null;
                filters.FlexibleFlags = null;
            }

            filters.BookingDates = newDates;
            // IsCurrentLocation is stored as true or null, never false. The stored current
            // position is kept only in current-location mode, and GpsArea is kept only when a
            // specific area was picked.
            filters.IsCurrentLocation = picked.IsCurrentLocation ? true : null;
            filters.CurrentLocation = picked.IsCurrentLocation ? filters.CurrentLocation : null;
            filters.GpsArea = picked.IsCurrentLocation ? null : picked.GpsArea;
            VehicleSearchFilters = filters;
            await ReloadVehiclesAsListFormat();
            // The price-boost check runs only after the reload has completed, using the newly
            // assigned dates.
            await CheckPriceBoostCommand.Execute().ToTask();
        }

        private Task ExecuteOpenFiltersPageCommand()
        {
            // The flag is set before navigating, and the filters page receives a copy, so edits
            // there do not touch the live filters.
            _isVehicleFilterOrSortApplied = true;
            return NavigationService.NavigateAsync(C.BROWSE_FILTERS_PAGE, new NavigationParameters
            {
                { "VehicleSearchFilters", CloneFilters() },
                { "SortAndDisplayModel", new SortAndDisplayModel { SelectedSortBy = VehicleSearchFilters?.Sorting?.SortBy ?? VehicleSortBy.Nearest, SelectedPricingPer = PriceDisplay } },
            });
        }

        private async Task ExecuteOpenSortPopUpCommand()
        {
            var sortBy = await _popUpService.ShowResultPopUpAsync<VehicleSortBy?>($"Vehicle_{C.PICK_VEHICLES_SORT_POPUP_KEY}",
                new NavigationParameters { { "SortBy", VehicleSearchFilters?.Sorting?.SortBy ?? VehicleSortBy.Nearest } });
            if (sortBy is null)
            {
                return;
            }

            var filters = CloneFilters();
            // Sorting may be absent on older filter objects, so it is created before the sort key
            // is set.
            filters.Sorting ??= new Sorting();
            filters.Sorting.SortBy = sortBy.Value;
            await ApplyFiltersAndReload(filters);
        }

        private async Task ExecuteOpenPricingPopUpCommand()
        {
            var result = await _popUpService.ShowResultPopUpAsync<(Price price, PricingPer pricingDisplay)?>(C.PICK_PRICING_OPTIONS_POPUP,
                new NavigationParameters { { "PriceRange", VehicleSearchFilters?.PriceRange }, { "PriceDisplay", PriceDisplay } });
            if (result is not { } picked)
            {
                return;
            }

            PriceDisplay = picked.pricingDisplay;
            // ApplyPricingResult only assigns the filters, so the reload is triggered explicitly
            // afterwards.
            await ApplyPricingResult(picked.price?.From, picked.price?.To);
            await ReloadVehiclesAsListFormat();
        }

        private async Task ExecuteOpenTransmissionPopUpCommand()
        {
            var transmission = await _popUpService.ShowResultPopUpAsync<TransmissionType?>(C.PICK_TRANSMISSION_TYPES_POPUP,
                new NavigationParameters { { "TransmissionType", VehicleSearchFilters?.TransmissionType ?? default } });
            if (transmission is null)
            {
                return;
            }

            var filters = CloneFilters();
            filters.TransmissionType = transmission.Value;
            await ApplyFiltersAndReload(filters);
        }

        private async Task ExecuteOpenCarTypePopUpCommand()
        {
            var allTypes = (await _vehicleService.GetVehiclesTypes())?.Data ?? new List<VehicleType>();
            // These are the types whose ShapeId appears in the current filter. If none match, the
            // popup shows every type as selected.
            var selected = allTypes.Where(t => VehicleSearchFilters?.CarTypes?.Contains(t.ShapeId) == true).ToList();
            var types = await _popUpService.ShowResultPopUpAsync<List<VehicleType>>(C.PICK_CAR_TYPE_POPUP_PAGE, new NavigationParameters
            {
                { "AllVehicleTypes", allTypes },
                { "SelectedVehicleTypes", selected.Count == 0 ? allTypes : selected },
            });
            if (types is null)
            {
                return;
            }

            var filters = CloneFilters();
            // Choosing no types or every type both store an empty list, the same state that makes
            // the popup preselect everything next time.
            filters.CarTypes = types.Count == 0 || types.Count == allTypes.Count ? new List<int>() : types.Select(t => t.ShapeId).ToList();
            await ApplyFiltersAndReload(filters);
        }

        private async Task ExecuteOpenModelYearPopUpCommand()
        {
            var years = await _popUpService.ShowResultPopUpAsync<(int? minYear, int? maxYear)?>(C.PICK_YEAR_POPUP,
                new NavigationParameters { { "YearFrom", VehicleSearchFilters?.YearFrom }, { "YearTo", VehicleSearchFilters?.YearTo } });
            if (years is not { } picked)
            {
                return;
            }

            var filters = CloneFilters();
            filters.YearFrom = picked.minYear;
            filters.YearTo = picked.maxYear;
            await ApplyFiltersAndReload(filters);
        }

        private Task ExecuteOpenCartScreenCommand() => NavigationService.NavigateAsync($"Booking_{C.CART_KEY}");

        private void ExecuteCloseGetApprovedViewCommand() => IsGetApprovedClosed = true;

        private void ExecuteCloseGetExtraViewCommand() => IsGetExtraClosed = true;

        private Task<GpsAddressResponse> ExecuteRefreshCurrentLocationCommand() => GpsService.GetCurrentAddressUsingMultipleSources(true);

        private Task<GpsAddressResponse> ExecuteRefreshLocationFromSearchCommand() => GpsService.GetCurrentAddressUsingMultipleSources();

        private Task<VehicleFilterResult> ExecuteRefreshVehiclesCommand() => LoadVehiclesPage(1);

        /// <summary>
        /// The next page is requested as _pageNumber + 1, but _pageNumber itself advances only when
        /// LoadVehiclesPage returns.
        /// </summary>
        private Task<VehicleFilterResult> ExecuteLoadMoreVehiclesCommand() => LoadVehiclesPage(_pageNumber + 1);

        private async Task<VehicleFilterResult> LoadVehiclesPage(int pageNumber)
        {
            var filters = CloneFilters();
            filters.Pagination = new Pagination { PageSize = PageSize, PageNumber = pageNumber };
            // A null response becomes an empty result, so the handlers below can read Vehicles
            // without null checks. TotalCount is then zero.
            var result = (await _vehicleService.GetBrowseFilteredVehicles(filters))?.Data
                         ?? new VehicleFilterResult { Vehicles = new List<VehicleSummary>() };
            result.Vehicles ??= new List<VehicleSummary>();
            // The result handlers read _pageNumber to choose between replacing and appending, so
            // it is updated before the result is returned.
            _pageNumber = pageNumber;
            CarsFound = result.TotalCount;
            return result;
        }

        private async Task ExecuteToggleFavoriteCommand(VehicleSummary vehicle)
        {
            if (vehicle == null)
            {
                return;
            }

            // The list item itself is not changed here. Only the
            // FavoriteStatusForVehicleChangedEvent is published, and only on SuccessCode 0.
            var response = await _vehicleService.ToggleUserFavoriteCar(vehicle.VehicleCode);
            if (response?.SuccessCode == 0)
            {
                _eventAggregator.GetEvent<FavoriteStatusForVehicleChangedEvent>()
                    .Publish(new FavoriteVehicleStatus(vehicle.VehicleCode, response.Data));
            }
        }

        private void ExecutePinTappedCommand(VehicleSummary vehicle)
        {
            SelectedCarouselVehicle = vehicle;
            // Pins are matched by a Label equal to the vehicle code. A null vehicle or no matching
            // pin clears the selected pin.
            SelectedMapPin = MapPins.FirstOrDefault(p => p.Label == vehicle?.VehicleCode);
        }

        private async Task ExecuteRedoSearchInThisMapSpanCommand(MapSpan span)
        {
            if (span == null)
            {
                return;
            }

            // The visible map region becomes a GPS area, and current-location mode is turned off.
            // For example, a span centred at (10, 20) covering 2° latitude and 4° longitude gives
            // halves of 1 and 2, so the boundary arguments are 11, 18, 9, 22: centre latitude plus
            // half, centre longitude minus half, centre latitude minus half, centre longitude plus
            // half.
            var filters = CloneFilters();
            var halfLat = span.LatitudeDegrees / 2;
            var halfLon = span.LongitudeDegrees / 2;
            filters.IsCurrentLocation = null;
            filters.CurrentLocation = null;
            filters.GpsArea = new GpsArea
            {
                Center = new GeoPosition(span.Center.Latitude, span.Center.Longitude),
                LocationBoundary = new LocationBoundary(span.Center.Latitude + halfLat, span.Center.Longitude - halfLon,
                    span.Center.Latitude - halfLat, span.Center.Longitude + halfLon),
            };
            await ApplyFiltersAndReload(filters);
        }

        private Task ExecuteViewListCommand()
        {
            BrowseVehicleListPages = BrowseVehicleListPages.BrowseListPage;
            return Task.CompletedTask;
        }

        private Task ExecuteViewMapCommand()
        {
            BrowseVehicleListPages = BrowseVehicleListPages.BrowseMapPage;
            // Before the first span has been recorded, the map keeps whatever region it already
            // has.
            if (_mapSpanInitialized)
            {
                VehicleMapPageVm.MapSpan = _mapSpan;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Missing booking dates are passed as empty strings, which the details page forwards to
        /// its vehicle-details request.
        /// </summary>
        private Task ExecuteSelectedVehicleDetailCommand(VehicleSummary vehicle) =>
            NavigationService.NavigateAsync($"Vehicle_{C.BROWSE_VEHICLE_DETAILS_KEY}", new NavigationParameters
            {
                { "VehicleCode", vehicle?.VehicleCode },
                { "BookingFrom", ToServerDate(VehicleSearchFilters?.BookingDates?.StartDate) },
                { "BookingTo", ToServerDate(VehicleSearchFilters?.BookingDates?.EndDate) },
            });

        private Task ExecuteFlexBeforeDaysSelectedCommand() => ApplyFlex(FlexSearchOptions.FlexBefore);

        private Task ExecuteFlexNoneDaysSelectedCommand() => ApplyFlex(FlexSearchOptions.FlexNone);

        private Task ExecuteFlexAfterDaysSelectedCommand() => ApplyFlex(FlexSearchOptions.FlexAfter);

        private Task ApplyFlex(FlexSearchOptions option)
        {
            var filters = CloneFilters();
            // FlexNone clears both flexible fields. The before and after options set
            // FlexibleSearch to true and store the option as the flags.
            filters.FlexibleSearch = option == FlexSearchOptions.FlexNone ? null : true;
            filters.FlexibleFlags = option == FlexSearchOptions.FlexNone ? null : option;
            return ApplyFiltersAndReload(filters);
        }

        /// <summary>
        /// Clone returns an object, so it is cast back. When no filters exist yet, a fresh instance
        /// is used, so callers always get a new object and never edit the one currently held.
        /// </summary>
        private VehicleSearchFilters CloneFilters() => VehicleSearchFilters?.Clone() as VehicleSearchFilters ?? new VehicleSearchFilters();

        private async Task ApplyFiltersAndReload(VehicleSearchFilters filters)
        {
            VehicleSearchFilters = filters;
            await ReloadVehiclesAsListFormat();
        }

        private async Task ReloadVehiclesAsListFormat() => await RefreshVehiclesCommand.Execute().ToTask();

        private Task ApplyPricingResult(int? minPrice, int? maxPrice)
        {
            var filters = CloneFilters();
            // When both bounds are null the price filter is removed. If only one bound is given,
            // the other stays null inside the Price.
            filters.PriceRange = minPrice == null && maxPrice == null ? null : new Price { From = minPrice, To = maxPrice };
            VehicleSearchFilters = filters;
            return Task.CompletedTask;
        }

        private MapSpan GetMapBounds(IEnumerable<GeoPosition> locations)
        {
            // Only positions that are non-null and valid count toward the bounds.
            var points = locations.Where(p => p?.IsValid == true).ToList();
            if (points.Count == 0)
            {
                // With no usable points, the span is centred on the current location, then on the
                // GPS area's centre, and finally on (0, 0), with a radius of CurrentLocationSize
                // kilometres.
                var here = VehicleSearchFilters?.CurrentLocation ?? VehicleSearchFilters?.GpsArea?.Center;
                var center = here?.IsValid == true ? new MapPosition(here.Lat.Value, here.Lon.Value) : new MapPosition(0, 0);
                return MapSpan.FromCenterAndRadius(center, Distance.FromKilometers(CurrentLocationSize));
            }

            // The result is the bounding box of the points. For example, latitudes 10 and 12 with
            // longitudes 20 and 21 give centre (11, 20.5) and spans of 2° and 1°, each raised to
            // MinRegionSize if smaller. A single vehicle therefore still gets a region of
            // MinRegionSize.
            double minLat = points.Min(p => p.Lat.Value), maxLat = points.Max(p => p.Lat.Value);
            double minLon = points.Min(p => p.Lon.Value), maxLon = points.Max(p => p.Lon.Value);
            return new MapSpan(new MapPosition((minLat + maxLat) / 2, (minLon + maxLon) / 2),
                Math.Max(maxLat - minLat, MinRegionSize), Math.Max(maxLon - minLon, MinRegionSize));
        }

        private static string TransformBookingDatesToBookingDatesText(BookingDate dates) =>
            dates?.StartDate is { } start && dates.EndDate is { } end
                ? $"{new DateTimeHandler(start, DateFormat.DateTimeShort_ddd_h).Localized} - {new DateTimeHandler(end, DateFormat.DateTimeShort_ddd_h).Localized}"
                : AppResource.BookingTimeLabel;

        /// <summary>
        /// A null date becomes an empty string rather than a formatted value.
        /// </summary>
        private static string ToServerDate(DateTime? date) => date is { } value ? new DateTimeHandler(value, DateFormat.ServerFormat).Value : string.Empty;

        private void OnVehicleSearchFiltersUpdated(VehicleSearchFilters filters)
        {
            // Flags count only while FlexibleSearch is true. "None" is selected whenever neither
            // "before" nor "after" is selected.
            var flags = filters?.FlexibleSearch == true ? filters.FlexibleFlags : null;
            IsFlexBeforeDaysSelected = flags == FlexSearchOptions.FlexBefore;
            IsFlexAfterDaysSelected = flags == FlexSearchOptions.FlexAfter;
            IsFlexNoneDaysSelected = !IsFlexBeforeDaysSelected && !IsFlexAfterDaysSelected;
        }

        private void ApplyStartLocationResult(GpsAddressResponse response)
        {
            // The GPS result is ignored unless an address was found with a valid centre. It is
            // also ignored when a specific GPS area is set or current-location mode is explicitly
            // false, but a null mode is accepted.
            if (response?.ResponseType != ResponseType.AddressFound || response.Center?.IsValid != true
                || VehicleSearchFilters?.GpsArea != null || VehicleSearchFilters?.IsCurrentLocation == false)
            {
                return;
            }

            var filters = CloneFilters();
            // The change is measured against the previously stored position, so a first fix with
            // no stored position counts as changed.
            var changed = filters.CurrentLocation?.Lat != response.Center.Lat || filters.CurrentLocation?.Lon != response.Center.Lon;
            filters.IsCurrentLocation = true;
            filters.CurrentLocation = response.Center.Clone();
            VehicleSearchFilters = filters;
            // A reload is only flagged when the position changed while the page was not active.
            _isLocationReloadNeeded = changed && !_isPageActive;
        }

        private void OnLoadMoreCommandFinished(VehicleFilterResult result) => IsThereMoreVehicles = result.HasMoreToLoad;

        /// <summary>
        /// Refresh signals every cached vehicle without changing its data, so downstream operators
        /// evaluate them again.
        /// </summary>
        private void OnVehicleCodesAddedToCartUpdated(HashSet<string> codes) => _vehiclesCache.Refresh();

        private void UpdateVehiclesAsListFormat(VehicleFilterResult result) =>
            _vehiclesCache.Edit(cache =>
            {
                // Page 1 replaces the list. Later pages add by key, so a vehicle that appears
                // again replaces its earlier entry instead of being duplicated.
                if (_pageNumber == 1)
                {
                    cache.Clear();
                }

                cache.AddOrUpdate(result.Vehicles);
            });

        private void UpdateVehiclesAsMapFormat(VehicleFilterResult result)
        {
            // The map region is fitted to the results only for a first-page load while the map
            // view is showing.
            if (_pageNumber == 1 && BrowseVehicleListPages == BrowseVehicleListPages.BrowseMapPage)
            {
                VehicleMapPageVm.MapSpan = GetMapBounds(result.Vehicles.Select(v => v.VehicleLocation));
            }
        }

        private void UpdateVehiclesInCarousel(VehicleFilterResult result)
        {
            var code = SelectedCarouselVehicle?.VehicleCode;
            // The selected carousel vehicle is swapped for its fresh copy when it appears in the
            // new page. If it is absent, the selection is left as it was.
            if (code != null && result.Vehicles.FirstOrDefault(v => v.VehicleCode == code) is { } updated)
            {
                SelectedCarouselVehicle = updated;
            }
        }
    }
}
