// Stand-in for Xam.Plugin.Geolocator 4 (Plugin.Geolocator): positions and addresses from the host's settings, through the Essentials stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly Lazy<IGeolocator> _implementation = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

        public static IGeolocator Current => _implementation.Value;
    }

    internal sealed class GeolocatorImplementation : IGeolocator
    {
        /// <summary>
        /// Always true here, whereas the plugin reports whether the device can give a location at
        /// all.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => DeviceHost.Location != null;

        public async Task<Position> GetLastKnownLocationAsync() => ToPosition(await Geolocation.GetLastKnownLocationAsync());

        /// <summary>
        /// includeHeading is ignored here, so no heading is ever set.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var location = await Geolocation.GetLocationAsync(
                new GeolocationRequest(GeolocationAccuracy.Default, timeout ?? TimeSpan.Zero),
                token ?? CancellationToken.None);

            if (location == null)
            {
                throw new TaskCanceledException("No position was found before the timeout.");
            }

            return ToPosition(location);
        }

        public async Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            var placemarks = await Geocoding.GetPlacemarksAsync(position.Latitude, position.Longitude);

            return placemarks.Select(placemark => new Address
            {
                Latitude = placemark.Location.Latitude,
                Longitude = placemark.Location.Longitude,
                CountryName = placemark.CountryName,
                CountryCode = placemark.CountryCode,
                AdminArea = placemark.AdminArea,
                SubAdminArea = placemark.SubAdminArea,
                Locality = placemark.Locality,
                SubLocality = placemark.SubLocality,
                Thoroughfare = placemark.Thoroughfare,
                SubThoroughfare = placemark.SubThoroughfare,
                FeatureName = placemark.FeatureName
            }).ToList();
        }

        private static Position ToPosition(Location location) =>
            location == null
                ? null
                : new Position(location.Latitude, location.Longitude) { Timestamp = location.Timestamp };
    }
}
