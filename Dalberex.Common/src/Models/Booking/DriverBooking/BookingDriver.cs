/*
 * Driver-side views of a normal and an extended booking. Each adds the owner's name and id, an
 * address and two payment totals, bound to snake_case JSON keys. Both classes add the same fields
 * and differ only in their base class, so a field change usually belongs in both.
 */
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking.DriverBooking
{
    public class BookingDriver : BaseNormalBooking
    {
        [JsonProperty("owner_name")]
        public string OwnerName { get; set; }

        [JsonProperty("owner_id")]
        public string OwnerId { get; set; }

        [JsonProperty("address")]
        public Address.Address Address { get; set; }

        [JsonProperty("total_payments")]
        public decimal TotalPayments { get; set; }

        [JsonProperty("driver_total_amount")]
        public decimal DriverTotalAmount { get; set; }
    }

    public class ExtensionBookingDriver : BaseExtendedBooking
    {
        [JsonProperty("owner_name")]
        public string OwnerName { get; set; }

        [JsonProperty("owner_id")]
        public string OwnerId { get; set; }

        [JsonProperty("address")]
        public Address.Address Address { get; set; }

        [JsonProperty("total_payments")]
        public decimal TotalPayments { get; set; }

        [JsonProperty("driver_total_amount")]
        public decimal DriverTotalAmount { get; set; }
    }
}
