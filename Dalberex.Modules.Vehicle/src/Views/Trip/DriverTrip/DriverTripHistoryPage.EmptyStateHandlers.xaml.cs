/*
 * Shows or hides the trip and request lists and their empty-state labels from a tuple of busy,
 * selection and has-items flags, and clears list selections when called with a Unit.
 */
using System.Reactive;
using System.Reactive.Linq;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverTripHistoryPage : ReactiveTabbedContentPage<DriverTripHistoryPageViewModel>
    {
        /// <summary>
        /// Change UI element visibility
        /// </summary>
        private void NoTripsHandler((bool isBusy, bool hasRequests, bool isRequestSelected, bool hasTrips, bool isTripSelected) changed)
        {
            var (isBusy, hasRequests, isRequestSelected, hasTrips, isTripSelected) = changed;

            // A list needs its own flag set and the other flag clear, so if both are true neither
            // list shows; lists also stay hidden while busy.
            TripsList.IsVisible = !isBusy && isTripSelected && !isRequestSelected;
            // Empty labels ignore isBusy, e.g. busy with trips selected and no trips hides
            // TripsList but shows this label.
            NoCompletedTripsLabel.IsVisible = isTripSelected && !hasTrips;
            RequestsList.IsVisible = !isBusy && isRequestSelected && !isTripSelected;
            NoCancelledRequestsLabel.IsVisible = isRequestSelected && !hasRequests;
        }

        /// <summary>
        /// Deselect request
        /// </summary>
        private void DeselectRequest(Unit _) => RequestsList.SelectedItem = null;

        /// <summary>
        /// Deselect trip
        /// </summary>
        private void DeselectTrip(Unit _) => TripsList.SelectedItem = null;
    }
}
