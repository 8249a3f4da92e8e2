/*
 * Owner-side view of a trip that adds the driver's identity, phone, image, rated flag, inspection
 * attempt count and the owner's total amount to the base trip, each mapped to an explicit JSON
 * name.
 */
using System.Collections.Generic;
using Core.FE.XAM.Models;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public class BaseOwnerTrip : BaseTrip
    {
        [Reactive, JsonProperty("driver_id")]
        public string DriverId { get; set; }

        [Reactive, JsonProperty("driver_name")]
        public string DriverName { get; set; }

        [Reactive, JsonProperty("driver_phone_number")]
        public string DriverPhoneNumber { get; set; }

        [Reactive, JsonProperty("driver_image")]
        public Image DriverImage { get; set; }

        [Reactive, JsonProperty("driver_rated")]
        public bool DriverRated { get; set; }

        [Reactive, JsonProperty("inspection_trials_count")]
        public int InspectionTrialsCount { get; set; }

        [Reactive, JsonProperty("owner_total_amount")]
        public decimal OwnerTotalAmount { get; set; }

        /// <summary>
        /// Starts from the base trip's property map and adds the driver's id and name; the indexer
        /// overwrites any key already present instead of throwing.
        /// </summary>
        public Dictionary<string, object> GetOwnerDetailsProperties()
        {
            var properties = GetTripDetailsProperties();
            properties["DriverId"] = DriverId;
            properties["DriverName"] = DriverName;
            return properties;
        }
    }
}
