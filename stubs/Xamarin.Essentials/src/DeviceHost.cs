// Stand-in for Xamarin.Essentials 1.8 (device side): what the host sets in place of a phone, and the device calls it records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceHost
    {
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        public static string AppDataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dalberex");

        public static string PickedFile { get; set; } = Environment.GetEnvironmentVariable("DALBEREX_PICKED_FILE");

        public static Location Location { get; set; } = ParseLocation(Environment.GetEnvironmentVariable("DALBEREX_LOCATION"));

        public static IList<Placemark> Placemarks { get; set; } = new List<Placemark>();

        public static IDictionary<string, string> AuthProperties { get; set; }

        public static NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            set
            {
                if (_networkAccess == value)
                {
                    return;
                }

                _networkAccess = value;
                Connectivity.OnChanged(value);
            }
        }

        private static Location ParseLocation(string value)
        {
            var parts = value?.Split(',');

            if (parts?.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return null;
            }

            return new Location(latitude, longitude);
        }
    }

    public static class DeviceCalls
    {
        private static readonly List<string> _all = new List<string>();

        public static event Action<string> Recorded;

        public static IReadOnlyList<string> All
        {
            get
            {
                lock (_all)
                {
                    return _all.ToArray();
                }
            }
        }

        public static void Record(string call)
        {
            lock (_all)
            {
                _all.Add(call);
            }

            Recorded?.Invoke(call);
        }
    }
}
