// Stand-in for Xamarin.Essentials 1.8 (Location, Geolocation, Geocoding, UnitConverters): the position and places the host sets in DeviceHost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers = 0,
        Miles = 1
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public static class UnitConverters
    {
        private const double MeanEarthRadiusInKilometers = 6371.0;
        private const double KilometersPerMile = 1.609344;

        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;

        public static double KilometersToMiles(double kilometers) => kilometers / KilometersPerMile;

        public static double CoordinatesToKilometers(double lat1, double lon1, double lat2, double lon2)
        {
            if (lat1 == lat2 && lon1 == lon2)
            {
                return 0;
            }

            var dLat = DegreesToRadians(lat2 - lat1);
            var dLon = DegreesToRadians(lon2 - lon1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2));

            return MeanEarthRadiusInKilometers * 2 * Math.Asin(Math.Sqrt(a));
        }

        public static double CoordinatesToMiles(double lat1, double lon1, double lat2, double lon2) =>
            KilometersToMiles(CoordinatesToKilometers(lat1, lon1, lat2, lon2));
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
            : this(latitude, longitude, DateTimeOffset.UtcNow)
        {
        }

        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public Location(Location point)
        {
            Latitude = point.Latitude;
            Longitude = point.Longitude;
            Timestamp = point.Timestamp;
            Altitude = point.Altitude;
            Accuracy = point.Accuracy;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }

        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units) =>
            units == DistanceUnits.Miles
                ? UnitConverters.CoordinatesToMiles(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd)
                : UnitConverters.CoordinatesToKilometers(latitudeStart, longitudeStart, latitudeEnd, longitudeEnd);

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units) =>
            CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd.Latitude, locationEnd.Longitude, units);
    }

    public class Placemark
    {
        public Location Location { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string FeatureName { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }

        public string SubAdminArea { get; set; }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; set; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The returned copy always carries the current time as its timestamp, where the real
        /// method gives back the cached fix with the time it was taken.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        public static Task<Location> GetLocationAsync() => GetLocationAsync(new GeolocationRequest(), default);

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, default);

        /// <summary>
        /// The request's accuracy and timeout are ignored, so the answer is always the host's
        /// position and never a new fix from the device's sensors.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Task.FromResult(Current());
        }

        private static Location Current()
        {
            var location = DeviceHost.Location;
            return location == null ? null : new Location(location) { Timestamp = DateTimeOffset.UtcNow };
        }
    }

    public static class Geocoding
    {
        /// <summary>
        /// The platform's reverse geocoding is not used: every host placemark that has a location
        /// comes back, nearest first, however far away it is.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            IEnumerable<Placemark> placemarks = (DeviceHost.Placemarks ?? new List<Placemark>())
                .Where(placemark => placemark.Location != null)
                .OrderBy(placemark => UnitConverters.CoordinatesToKilometers(latitude, longitude, placemark.Location.Latitude, placemark.Location.Longitude))
                .ToList();

            return Task.FromResult(placemarks);
        }
    }
}
