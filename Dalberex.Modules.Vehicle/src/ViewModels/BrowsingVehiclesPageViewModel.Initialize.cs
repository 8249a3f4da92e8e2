/*
 * Sets up the vehicle browsing page each time it is navigated to. On a new navigation it loads the
 * user's documents status first, starts the overlays in the background, then awaits the other
 * start-up commands one after another. On a back navigation it merges whatever the returning page
 * passed back into VehicleSearchFilters. Each merge swaps in a modified clone and records whether
 * something changed. Vehicles are refreshed once, and only if anything changed. It then runs the
 * price-boost and cart checks and may switch tabs.
 */
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Prism;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Syncfusion.SfCalendar.XForms;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel : ReactivePageViewModel, IApplicationLifecycleAware, IActiveAware, IDeepLinkTarget, IPriceDisplayViewModel, IBonusViewModel, IToggleFavoriteCommander, IIsGuestHolder
    {
        /// <summary>
        /// As an async void override, the caller cannot await it, so the page keeps going while
        /// these steps run past the first await.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Runs for every navigation mode, before either branch reads the page's state.
            this.SetParameters(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // The documents status loads the user's role, which the commands below read.
                await this.GetUserDocumentsStatusCommand.Execute().GetAwaiter();

                // Not awaited here, so the overlays run alongside the commands below; the task is
                // only awaited at the end.
                var retVal = this.DisplayOverlaysCommand.Execute().ToTask();

                // Awaited before the location and vehicle refresh, so those start only after it
                // completes.
                await this.SetDeepLinkSearchFromStorageIfAvailable();
                await this.RefreshCurrentLocationCommand.Execute().GetAwaiter();
                await this.RefreshVehiclesCommand.Execute().GetAwaiter();
                await this.CheckOngoingTripCommand.Execute().GetAwaiter();
                await this.CheckUnratedTripsCommand.Execute().GetAwaiter();
                await this.CheckCartCommand.Execute().GetAwaiter();
                
                // Waits for the overlays last; any error from that task surfaces here, after every
                // other start-up step has run.
                await retVal;
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // Each flag is set by one returned parameter; if any is true, the vehicle list is
                // refreshed once below.
                bool isSearchDatesChanged = false;
                bool isLocationChanged = false;
                bool isFiltersOrSortingChanged = false;
                bool isSortingChanged = false;

                if (parameters.TryGetValue("BookingDatesRange", out SelectionRange bookingDatesSelectionRange))
                {
                    // Editing a clone keeps the current filters intact for comparison and swaps
                    // them out in one assignment; with no current filters it starts from defaults.
                    var filtersClone = VehicleSearchFilters?.Clone() as VehicleSearchFilters ?? new VehicleSearchFilters();
                    BookingDate oldBookingDates = filtersClone.BookingDates;
                    // An invalid selection range clears the booking dates to null instead of
                    // keeping the old ones.
                    BookingDate newBookingDates = bookingDatesSelectionRange.IsValid() ? bookingDatesSelectionRange.ToDalberexBookingDate() : null;
                    filtersClone.BookingDates = newBookingDates;

                    // Going from no dates (null) to a chosen range also counts as a change.
                    if (oldBookingDates != newBookingDates)
                        isSearchDatesChanged = true;

                    if (isSearchDatesChanged)
                    {
                        // Flexible-search settings are dropped only when the dates actually
                        // changed.
                        filtersClone.FlexibleSearch = null;
                        filtersClone.FlexibleFlags = null;
                    }

                    VehicleSearchFilters = filtersClone;
                }

                // Both keys must be present; if only one is passed back, the location is left as
                // it was.
                if (parameters.TryGetValue("LocationSearchCriteria", out LocationSearchCriteria locationSearchCriteria) &&
                    parameters.TryGetValue("IsCurrentLocation", out bool isUseCurrentLocation))
                {
                    VehicleSearchFilters filtersClone = VehicleSearchFilters?.Clone() as VehicleSearchFilters ?? new VehicleSearchFilters();

                    // A null criteria clears all three location fields.
                    if (locationSearchCriteria == null)
                    {
                        filtersClone.IsCurrentLocation = null;
                        filtersClone.CurrentLocation = null;
                        filtersClone.GpsArea = null;
                    }
                    else if (isUseCurrentLocation)
                    {
                        // An invalid or missing centre becomes null, so IsCurrentLocation can be
                        // true while CurrentLocation is null.
                        Position tmpUserLocation = locationSearchCriteria.GpsArea?.Center?.IsValid == true ? locationSearchCriteria.GpsArea?.Center : null;
                        filtersClone.IsCurrentLocation = true;
                        filtersClone.CurrentLocation = tmpUserLocation;
                        filtersClone.GpsArea = null;
                    }
                    else
                    {
                        GpsArea gpsArea = locationSearchCriteria.GpsArea;
                        filtersClone.IsCurrentLocation = null;
                        filtersClone.CurrentLocation = null;
                        filtersClone.GpsArea = gpsArea;
                    }

                    // With no previous filters, the location always counts as changed.
                    isLocationChanged = VehicleSearchFilters?.IsLocationChanged(filtersClone) ?? true;
                    VehicleSearchFilters = filtersClone;

                }

                // Replaces the whole filters object, so it overwrites any date or location changes
                // applied above in the same navigation; null becomes default filters.
                if (parameters.TryGetValue("VehicleSearchFilters", out VehicleSearchFilters filtersNew))
                {
                    VehicleSearchFilters toSave = filtersNew ?? new VehicleSearchFilters();
                    isFiltersOrSortingChanged = VehicleSearchFilters?.IsFiltersOrSortingChanged(toSave) ?? true;
                    VehicleSearchFilters = toSave;
                }

                if (parameters.TryGetValue("SortAndDisplayModel", out SortAndDisplayModel sortViewModel))
                {
                    VehicleSearchFilters filtersClone = VehicleSearchFilters?.Clone() as VehicleSearchFilters ?? new VehicleSearchFilters();

                    // Only SortBy is copied onto the clone.
                    filtersClone.Sorting.SortBy = sortViewModel.SelectedSortBy;

                    isSortingChanged = VehicleSearchFilters?.IsSortingChanged(filtersClone) ?? true;
                    VehicleSearchFilters = filtersClone;

                    // The price display comes from the same model but plays no part in the change
                    // check, so changing it alone does not refresh vehicles.
                    PriceDisplay = sortViewModel.SelectedPricingPer;
                }

                if (isSearchDatesChanged || isLocationChanged || isFiltersOrSortingChanged || isSortingChanged)
                {
                    await RefreshVehiclesCommand.Execute().GetAwaiter();
                }

                if (isSearchDatesChanged)
                {
                    // Runs only after a date change, and after the vehicle refresh has finished.
                    await CheckPriceBoostCommand.Execute().ToTask();
                }

                // Runs on every back navigation, whether or not anything changed.
                await CheckCartCommand.Execute().GetAwaiter();

                if (parameters.TryGetValue("SelectedTab", out string nameOfSelectedTab))
                {
                    // Done last, after all refresh and check commands have finished.
                    await NavigationService.SelectTabAsync(nameOfSelectedTab);
                }
            }
        }
    }
}
