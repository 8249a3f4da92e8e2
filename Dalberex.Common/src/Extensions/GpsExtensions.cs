/*
 * Converts a Gps value to a Xamarin.Forms.Maps Position, returning (0, 0) when the value is null
 * or its IsValid is false.
 */
using Dalberex.Common.Models.Address;

using Position = Xamarin.Forms.Maps.Position;

namespace Dalberex.Common.Extensions
{
    public static class GpsExtensions
    {
        public static Position ToFormsMapsPosition(this Gps gps)
        {
            if (gps is { IsValid: true } gpsValues)
                return new Position((double)gpsValues.Latitude, (double)gpsValues.Longitude);
            else return new Position(0, 0);
        }


    }
}
