namespace Dalberex.Common.Models.PlacesSearch
{
    // Summary:
    //     Additional data about the specified Dalberex.Common.Models.PlacesSearch.PlaceGeometry.Location.
    public enum GeocodeLocationType
    {
        //   Indicates that the returned Dalberex.Common.Models.PlacesSearch.PlaceGeometry.Location
        //   is accurate to within a few meters.
        ROOFTOP = 0,
        //   Indicates that the returned Dalberex.Common.Models.PlacesSearch.PlaceGeometry.Location
        //   is interpolated between two precise points.
        RANGE_INTERPOLATED = 1,
        //   Indicates that the returned Dalberex.Common.Models.PlacesSearch.PlaceGeometry.Location
        //   is the geometric center of a result such as a polyline (for example, a street)
        //   or polygon (region).
        GEOMETRIC_CENTER = 2,
        //   Indicates that the returned Dalberex.Common.Models.PlacesSearch.PlaceGeometry.Location
        //   is approximate.
        APPROXIMATE = 3
    }
}
