/*
 * A nullable coordinate pair; IsValid applies the range and non-zero checks of Position.
 */
namespace Dalberex.Common.Models.Address
{
    public class Gps
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public bool IsValid => new Position(Latitude, Longitude).IsValid;
    }
}
