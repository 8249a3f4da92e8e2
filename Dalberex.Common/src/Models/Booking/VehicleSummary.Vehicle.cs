/*
 * Binds the vehicle's make and model, daily, weekly and monthly rates, rating, delivery flag and
 * booking count to snake_case JSON keys.
 */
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

        [JsonProperty("is_delivery")]
        public bool IsDelivery { get; set; }

        [JsonProperty("vehicle_bookings")]
        public int VehicleBookings { get; set; }

        [JsonProperty("vehicle_rate")]
        public double VehicleRate { get; set; }

        [JsonProperty("vehicle_daily_rate")]
        public double VehicleDailyRate { get; set; }

        [JsonProperty("vehicle_weekly_rate")]
        public double VehicleWeeklyRate { get; set; }

        [JsonProperty("vehicle_monthly_rate")]
        public double VehicleMonthlyRate { get; set; }

        [JsonProperty("make_model_year")]
        public string VehicleMakeAndModelAndManufactureYear { get; set; }

        /// <summary>
        /// Returns Code under a second name. JsonIgnore keeps the value from being written twice,
        /// so it appears only under "code".
        /// </summary>
        [JsonIgnore]
        public string VehicleCode => Code;
    }
}
