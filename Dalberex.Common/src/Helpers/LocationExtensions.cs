/*
 * Converts between the location types of the Google API client, the Geolocator plugin,
 * Xamarin.Forms.Maps and the app's own Position and LocationBoundary. It also formats a plugin
 * address as one line of text. Conversions into the app's types return null for null input.
 * Conversions out of Position use 0 for a missing latitude or longitude.
 */
using System.Linq;
using Dalberex.Common.Models.Address;
using GoogleApi.Entities.Common;
using GeolocatorAddress = Plugin.Geolocator.Abstractions.Address;
using GeolocatorPosition = Plugin.Geolocator.Abstractions.Position;
using Position = Dalberex.Common.Models.Address.Position;

namespace Dalberex.Common.Helpers
{
    public static class LocationExtensions
    {
        public static Position ToDalberexPosition(this Location location) =>
            location == null ? null : new Position(location.Latitude, location.Longitude);

        public static Position ToDalberexPosition(this GeolocatorPosition position) =>
            position == null ? null : new Position(position.Latitude, position.Longitude);

        /// <summary>
        /// North-east and south-west corners become top-left (north, west) and bottom-right (south,
        /// east). For example, NE (30.1, 31.4) and SW (29.9, 31.2) give top-left (30.1, 31.2) and
        /// bottom-right (29.9, 31.4).
        /// </summary>
        public static LocationBoundary ToDalberexLocationBoundry(this ViewPort viewPort) =>
            viewPort?.NorthEast == null || viewPort.SouthWest == null
                ? null
                : new LocationBoundary(viewPort.NorthEast.Latitude, viewPort.SouthWest.Longitude,
                    viewPort.SouthWest.Latitude, viewPort.NorthEast.Longitude);

        /// <summary>
        /// A null position, or a null Lat or Lon, becomes 0, and Position.IsValid rejects the point
        /// (0, 0).
        /// </summary>
        public static GeolocatorPosition ToGeolocatorPluginPosition(this Position position) =>
            new GeolocatorPosition(position?.Lat ?? 0, position?.Lon ?? 0);

        public static Xamarin.Forms.Maps.Position ToFormsMapPosition(this Position position) =>
            new Xamarin.Forms.Maps.Position(position?.Lat ?? 0, position?.Lon ?? 0);

        /// <summary>
        /// Parts run from street number up to country. Blank parts are dropped and repeats keep
        /// only their first place, so a Locality equal to AdminArea appears once. A null address
        /// gives an empty string.
        /// </summary>
        public static string ToPlainAddress(this GeolocatorAddress address) =>
            address == null
                ? string.Empty
                : string.Join(", ", new[]
                    {
                        address.SubThoroughfare, address.Thoroughfare, address.SubLocality, address.Locality,
                        address.SubAdminArea, address.AdminArea, address.CountryName
                    }
                    .Where(part => !string.IsNullOrWhiteSpace(part)).Distinct());
    }
}
