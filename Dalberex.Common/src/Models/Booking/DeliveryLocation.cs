/*
 * A delivery point with coordinates, address text, price and distance. The command is kept out of
 * JSON. Clone is a shallow memberwise copy, so the copy shares the command instance.
 * HasValidLocation only checks that both coordinates are present, not their range. Empty is one
 * shared static instance.
 */
using System.Windows.Input;
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking
{
    public class DeliveryLocation
    {
        public static readonly DeliveryLocation Empty = new DeliveryLocation();

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string AddressDetails { get; set; }
        public double DeliveryPrice { get; set; }
        public string BuildingNumber { get; set; }
        public string StreetNumber { get; set; }
        public string EditableAddress { get; set; }
        public double? Distance { get; set; }

        [JsonIgnore]
        public ICommand ShowOnTheLocationCommand { get; set; }

        public object Clone() => MemberwiseClone();

        public bool HasValidLocation() => Latitude.HasValue && Longitude.HasValue;
    }
}
