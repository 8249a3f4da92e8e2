/*
 * A rectangular map area held as a top-left (north, west) and a bottom-right (south, east)
 * position. FromAzureViewport converts an Azure viewport and returns null if either corner is
 * missing. Clone copies both corners.
 */
using Dalberex.Common.Models.Location;

namespace Dalberex.Common.Models.Address
{
    public class LocationBoundary
    {
        public LocationBoundary()
        {
        }

        /// <summary>
        /// The argument order is north, west, south, east, and swapping any pair flips the
        /// rectangle.
        /// </summary>
        public LocationBoundary(double north, double west, double south, double east)
        {
            TopLeftPoint = new Position(north, west);
            BtmRightPoint = new Position(south, east);
        }

        public Position TopLeftPoint { get; set; }
        public Position BtmRightPoint { get; set; }

        public static LocationBoundary FromAzureViewport(AzureViewport viewport)
        {
            if (viewport?.TopLeftPoint == null || viewport.BtmRightPoint == null)
            {
                return null;
            }

            return new LocationBoundary(viewport.TopLeftPoint.Lat, viewport.TopLeftPoint.Lon,
                viewport.BtmRightPoint.Lat, viewport.BtmRightPoint.Lon);
        }

        /// <summary>
        /// Each corner becomes a new Position, so edits to the copy leave the original unchanged.
        /// Null corners stay null.
        /// </summary>
        public LocationBoundary Clone() => new LocationBoundary
        {
            TopLeftPoint = TopLeftPoint?.Clone(),
            BtmRightPoint = BtmRightPoint?.Clone()
        };
    }
}
