/*
 * Map helpers: one centers a map on an address with a single pin, the other computes a span that
 * covers a set of pins plus a margin. A small static class also sends a trip-start analytics
 * event.
 */
using System.Collections.Generic;
using System.Linq;
using Dalberex.Common.Models.Address;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Dalberex.Modules.Vehicle
{
    public static class MapSpanHelpers
    {
        public static void SetPinAndMapSpan(Map map, Address address)
        {
            // Leaves the map untouched when it is null or the address lacks either coordinate.
            if (map == null || address?.Gps?.Latitude == null || address.Gps.Longitude == null)
            {
                return;
            }

            var position = new Position(address.Gps.Latitude.Value, address.Gps.Longitude.Value);
            // Clearing first leaves this address's pin as the only one on the map.
            map.Pins.Clear();
            map.Pins.Add(new Pin { Label = address.Details ?? string.Empty, Address = address.Details, Position = position });
            // Zooms to a 1 km radius around the pin.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromKilometers(1)));
        }

        public static MapSpan CalculateMapSpanFromPins(double marginInKm, IEnumerable<Pin> pins)
        {
            var positions = pins?.Select(pin => pin.Position).ToList() ?? new List<Position>();
            // With no pins, null included, the span centers on latitude and longitude 0 with the
            // margin as its radius.
            if (positions.Count == 0)
            {
                return MapSpan.FromCenterAndRadius(new Position(0, 0), Distance.FromKilometers(marginInKm));
            }

            var minLat = positions.Min(p => p.Latitude);
            var maxLat = positions.Max(p => p.Latitude);
            var minLon = positions.Min(p => p.Longitude);
            var maxLon = positions.Max(p => p.Longitude);
            // Converts the km margin to degrees at about 111 km per degree and adds it on both
            // sides of both axes; e.g. 5.55 km gives 0.05 degrees, so pins at latitudes 30.0 and
            // 30.2 give a latitude span of 0.3 centred on 30.1.
            var margin = marginInKm / 111.0;
            var center = new Position((minLat + maxLat) / 2, (minLon + maxLon) / 2);
            return new MapSpan(center, maxLat - minLat + 2 * margin, maxLon - minLon + 2 * margin);
        }
    }

    public static class AnalyticsHandler
    {
        public static void TrackStartTrip(object invoice)
        {
            // Sends a Trip Started event with the invoice's ToString text and a null user id;
            // nothing is sent when the Segment client is null.
            Segment.Analytics.Client?.Track(null, "Trip Started",
                new Dictionary<string, object> { { "Invoice", invoice?.ToString() } }, Dalberex.Common.Settings.Settings.SegmentContext);
        }
    }
}
