/*
 * Supplies the row templates for the owner trip history lists: each call wraps a new trip or
 * request card in a ViewCell.
 */
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class OwnerTripHistoryPage
    {
        private static object LoadOwnerTripTemplate() => new ViewCell { View = new OwnerTripNewCard() };

        private static object LoadOwnerRequestTemplate() => new ViewCell { View = new OwnerRequestNewCard() };
    }
}
