/*
 * Derives the vehicle's map position from the Gps of its address. It is null unless that Gps
 * passes IsValid, and it is left out of JSON.
 */
using Dalberex.Common.Models.Address;
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking
{
    public partial class VehicleSummary
    {
        [JsonIgnore]
        public Position VehicleLocation => Address?.Gps?.IsValid == true ? new Position(Address.Gps.Latitude, Address.Gps.Longitude) : null;
    }
}
