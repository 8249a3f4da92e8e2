using Core.FE.XAM.Pages;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip;

public partial class TripsPage : TabbedContentPage
{
}
