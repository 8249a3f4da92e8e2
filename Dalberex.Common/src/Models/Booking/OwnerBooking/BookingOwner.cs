/*
 * Owner-side views of a normal and an extended booking. Each adds the driver's name, id, phone
 * number and image, an address and two earnings totals, bound to snake_case JSON keys. Both
 * classes add the same fields and differ only in their base class, so a field change usually
 * belongs in both.
 */
using Core.FE.XAM.Models;
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking.OwnerBooking
{
    public class BookingOwner : BaseNormalBooking
    {
        [JsonProperty("driver_name")]
        public string DriverName { get; set; }

        [JsonProperty("driver_id")]
        public string DriverId { get; set; }

        [JsonProperty("driver_phone_number")]
        public string DriverPhoneNumber { get; set; }

        /// <summary>
        /// Image resolves to the Core.FE.XAM.Models type. Adding a Xamarin.Forms using here would
        /// make the name ambiguous.
        /// </summary>
        [JsonProperty("driver_image")]
        public Image DriverImage { get; set; }

        [JsonProperty("address")]
        public Address.Address Address { get; set; }

        [JsonProperty("total_earnings")]
        public decimal TotalEarnings { get; set; }

        [JsonProperty("owner_total_amount")]
        public decimal OwnerTotalAmount { get; set; }
    }

    public class ExtensionBookingOwner : BaseExtendedBooking
    {
        [JsonProperty("driver_name")]
        public string DriverName { get; set; }

        [JsonProperty("driver_id")]
        public string DriverId { get; set; }

        [JsonProperty("driver_phone_number")]
        public string DriverPhoneNumber { get; set; }

        [JsonProperty("driver_image")]
        public Image DriverImage { get; set; }

        [JsonProperty("address")]
        public Address.Address Address { get; set; }

        [JsonProperty("total_earnings")]
        public decimal TotalEarnings { get; set; }

        [JsonProperty("owner_total_amount")]
        public decimal OwnerTotalAmount { get; set; }
    }
}
