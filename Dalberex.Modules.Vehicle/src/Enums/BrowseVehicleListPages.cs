/*
 * Source list pages. BrowseMapPage shares value 2 with SearchPage, so a stored value cannot tell
 * them apart.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum BrowseVehicleListPages
    {
        None = 0,
        BrowseListPage = 1,
        SearchPage = 2,
        OngoingTripPage = 3,
        DeepLink = 4,
        BrowseMapPage = SearchPage
    }
}
