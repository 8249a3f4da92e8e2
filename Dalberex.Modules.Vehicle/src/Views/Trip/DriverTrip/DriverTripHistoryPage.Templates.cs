/*
 * Declares the history page's control fields and two template factories. Each factory returns a
 * new view cell wrapping a fresh trip or request card.
 */
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverTripHistoryPage
    {
        private DriverTripHistoryPage ThisPage;
        private PancakeView CompletedTripsButton;
        private PancakeView CancelledRequestsButton;
        private Label NoCompletedTripsLabel;
        private Label NoCancelledRequestsLabel;
        private ListView TripsList;
        private ListView RequestsList;

        /// <summary>
        /// A new card is made on every call, so list rows never share one view instance.
        /// </summary>
        private static object LoadTripItemTemplate() => new ViewCell { View = new TripCardNew() };

        private static object LoadRequestItemTemplate() => new ViewCell { View = new RequestCardNew() };
    }
}
