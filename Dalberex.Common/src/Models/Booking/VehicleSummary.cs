/*
 * The core part of VehicleSummary: code, names, image, address, insurance data, average rate and
 * trip preferences, each bound to a snake_case JSON key. Address feeds the computed
 * VehicleLocation in the location part.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Enums;
using Dalberex.Common.Models.MyVehicle;
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking
{
    public partial class VehicleSummary
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("make_and_model")]
        public string MakeAndModel { get; set; }

        [JsonProperty("image")]
        public Image Image { get; set; }

        [JsonProperty("address")]
        public Address.Address Address { get; set; }

        [JsonProperty("is_standard_insurance")]
        public bool IsStandardInsurance { get; set; }

        /// <summary>
        /// Being nullable, InsuranceTier stays null when the key is missing or null instead of
        /// taking the enum's first value.
        /// </summary>
        [JsonProperty("insurance_tier")]
        public InsuranceTier? InsuranceTier { get; set; }

        [JsonProperty("vehicle_insurance")]
        public Insurance VehicleInsurance { get; set; }

        [JsonProperty("vehicle_average_rate")]
        public float VehicleAverageRate { get; set; }

        [JsonProperty("trip_preferences")]
        public TripPreference TripPreferences { get; set; }
    }
}
