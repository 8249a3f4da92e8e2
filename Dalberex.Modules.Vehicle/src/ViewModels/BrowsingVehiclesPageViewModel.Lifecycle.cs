/*
 * Drives the vehicle-browsing page's lifecycle. An IsActive flag is mirrored into an app-wide
 * setting and gates refreshes, and the page refreshes on resume and reloads on back navigation. A
 * deep link is first parked in the shared StateManager under one key. It is applied only while the
 * page is active: the entry is read and cleared, its values are written onto a copy of the current
 * search filters, and the refresh command runs. Three dismiss handlers hide their overlays and
 * release any code awaiting them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel
    {
        /// <summary>
        /// StateManager key shared by ApplyDeepLink, which writes the pending link, and
        /// SetDeepLinkSearchFromStorageIfAvailable, which consumes it.
        /// </summary>
        private const string DeepLinkSearchKey = "DeepLinkSearch";

        private bool _isActive;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Returning early on an unchanged value stops repeated sets from rewriting the
                // app-wide flag and raising IsActiveChanged again.
                if (_isActive == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _isActive, value);
                Dalberex.Common.Utilities.AppLifecycle.IsOnVehiclePage = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Reactive] public PricingPer PriceDisplay { get; set; }

        [Reactive] public double BonusExtraPercentage { get; set; }

        [Reactive] public int UpperBoundTripDurationForBonusInDays { get; set; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                Initialize(parameters);
            }
        }

        public void OnResume()
        {
            if (IsActive)
            {
                RefreshVehiclesCommand.Execute().Subscribe();
            }
        }

        public void OnSleep()
        {
        }

        public async Task ApplyDeepLink(IDictionary<string, string> dictionary)
        {
            // The link is stored even when the page is inactive, so it is not lost; it waits in
            // the StateManager until it is read back.
            Singleton<StateManager>.Instance.SetItem(DeepLinkSearchKey, dictionary);
            if (IsActive)
            {
                await SetDeepLinkSearchFromStorageIfAvailable();
            }
        }

        private void SetParameters(INavigationParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            // Only keys present in the parameters overwrite the current values; absent keys keep
            // what was already set.
            if (parameters.TryGetValue(nameof(IsOpenedFromOwner), out bool isOpenedFromOwner))
            {
                IsOpenedFromOwner = isOpenedFromOwner;
            }

            if (parameters.TryGetValue(nameof(BrowseVehicleListPages), out Dalberex.Modules.Vehicle.Enums.BrowseVehicleListPages page))
            {
                BrowseVehicleListPages = page;
            }
        }

        private async Task SetDeepLinkSearchFromStorageIfAvailable()
        {
            var stateManager = Singleton<StateManager>.Instance;
            if (stateManager.GetItem(DeepLinkSearchKey) is IDictionary<string, string> link)
            {
                // Clearing the entry before applying it means each stored link is applied at most
                // once.
                stateManager.SetItem(DeepLinkSearchKey, null);
                // The link names the search's fields as the filter request does (year_from,
                // booking_dates, gps_area...); a value that is not JSON is taken as text.
                var filters = VehicleSearchFilters?.Clone() as VehicleSearchFilters ?? new VehicleSearchFilters();
                var values = new JObject(link.Select(pair => new JProperty(pair.Key, ToJson(pair.Value))));
                // Replace makes collection properties from the link overwrite the cloned values
                // instead of adding to them. Working on the clone leaves the current filters
                // unchanged until the new object is assigned as a whole.
                JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace }).Populate(values.CreateReader(), filters);
                VehicleSearchFilters = filters;
                await RefreshVehiclesCommand.Execute().ToTask();
            }
        }

        /// <summary>
        /// Turns a link value into a JSON token. "2015" parses to the number 2015 and "true" to a
        /// boolean. "sedan" is not valid JSON, so the reader exception is caught and the raw text
        /// becomes a string token.
        /// </summary>
        private static JToken ToJson(string value)
        {
            try
            {
                return JToken.Parse(value);
            }
            catch (JsonReaderException)
            {
                return value;
            }
        }

        /// <summary>
        /// Each dismiss handler hides its overlay and completes that overlay's
        /// TaskCompletionSource, so code awaiting the overlay can continue. TrySetResult does
        /// nothing if the source is already completed, and the null check covers an overlay that
        /// nobody awaits.
        /// </summary>
        private void ExecuteDismissTripsPendingOverlayCommand()
        {
            IsTripsPendingOverlayVisible = false;
            _tripsPendingOverlayTcs?.TrySetResult(true);
        }

        private void ExecuteDismissTripsAcceptedOverlayCommand()
        {
            IsTripsAcceptedOverlayVisible = false;
            _tripsAcceptedOverlayTcs?.TrySetResult(true);
        }

        private void ExecuteDismissTripsUpcomingOverlayCommand()
        {
            IsTripsUpcomingOverlayVisible = false;
            _tripsUpcomingOverlayTcs?.TrySetResult(true);
        }
    }
}
