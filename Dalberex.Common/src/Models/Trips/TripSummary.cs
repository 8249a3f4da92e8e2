/*
 * A trip's code and start and end values, mapped by Newtonsoft.Json to the snake_case keys
 * trip_code, trip_from and trip_to.
 */
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Trips
{
    public class TripSummary
    {
        [JsonProperty("trip_code")]
        public string TripCode { get; set; }

        [JsonProperty("trip_from")]
        public string TripFrom { get; set; }

        [JsonProperty("trip_to")]
        public string TripTo { get; set; }
    }
}
