/*
 * Place search filters, numbered 0 to 5; All is 0 and therefore the default.
 */
namespace Dalberex.Common.Models.PlacesSearch
{
    public enum PlaceType
    {
        All,
        Geocode,
        Address,
        Establishment,
        Regions,
        Cities
    }
}
