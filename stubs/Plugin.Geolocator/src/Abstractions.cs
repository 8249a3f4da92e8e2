// Stand-in for Xam.Plugin.Geolocator 4 (Plugin.Geolocator.Abstractions): Position, Address and IGeolocator as the code uses them.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// Holds only time and coordinates, unlike the plugin's Position, which also has altitude,
    /// accuracy, heading and speed.
    /// </summary>
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Timestamp = DateTimeOffset.UtcNow;
            Latitude = latitude;
            Longitude = longitude;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Address
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string CountryName { get; set; }

        public string CountryCode { get; set; }

        public string AdminArea { get; set; }

        public string SubAdminArea { get; set; }

        public string Locality { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string FeatureName { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        Task<Position> GetLastKnownLocationAsync();

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);

        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null);
    }
}
