/*
 * A nullable latitude and longitude. IsValid needs both values, latitude within −90..90 and
 * longitude within −180..180, and rejects exactly (0, 0). For example, (0, 31) is valid, while
 * (91, 0) and (0, 0) are not.
 */
namespace Dalberex.Common.Models.Address
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double? lat, double? lon)
        {
            Lat = lat;
            Lon = lon;
        }

        public double? Lat { get; set; }
        public double? Lon { get; set; }

        public bool IsValid => Lat.HasValue && Lon.HasValue
            && Lat.Value >= -90 && Lat.Value <= 90 && Lon.Value >= -180 && Lon.Value <= 180
            && !(Lat.Value == 0 && Lon.Value == 0);

        public Position Clone() => new Position(Lat, Lon);
    }
}
