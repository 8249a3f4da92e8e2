/*
 * Carries the driver's view of a trip as received in JSON: the owner's identity and photo, the
 * driver's photo, whether the vehicle and owner were rated, the driver's total amount and how it
 * is paid. The Fody-woven Reactive setters raise change notifications, so bound views update when
 * a field is reassigned.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Enums.Payment;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Trips.DriverTrips
{
    public class BaseDriverTrip : BaseTrip
    {
        #region Property
        [Reactive, JsonProperty("owner_id")]
        public string OwnerId { get; set; }
        [Reactive, JsonProperty("owner_name")]
        public string OwnerName { get; set; }
        [Reactive, JsonProperty("owner_image")]
        public Image OwnerImage { get; set; }
        [Reactive, JsonProperty("driver_image")]
        public Image DriverImage { get; set; }
        /// <summary>
        /// Both rating flags read false when their key is absent from the JSON.
        /// </summary>
        [Reactive, JsonProperty("vehicle_rated")]
        public bool VehicleRated { get; set; }
        [Reactive, JsonProperty("owner_rated")]
        public bool OwnerRated { get; set; }
        [Reactive, JsonProperty("driver_total_amount")]
        public decimal DriverTotalAmount { get; set; }
        [Reactive, JsonProperty("payment_method")]
        public PaymentMethods PaymentMethod { get; set; }
        [Reactive, JsonProperty("credit_card_code")]
        public string CreditCardCode { get; set; }

        #endregion
    }
}
