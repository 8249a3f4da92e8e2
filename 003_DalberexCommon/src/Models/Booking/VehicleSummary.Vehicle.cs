using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking
{
    public partial class VehicleSummary
    {
        [JsonProperty("make")]
        public string Make { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("total_daily_rate")]
        public double TotalDailyRate { get; set; }

        [JsonIgnore]
        public string VehicleCode => Code;
    }
}
