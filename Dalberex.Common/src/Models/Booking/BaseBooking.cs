/*
 * JSON models for bookings: BaseBooking holds the fields shared by every booking, and two abstract
 * subclasses add the code that identifies a normal or an extended booking. Each property is bound
 * by its JsonProperty name, so renaming a C# property is safe but changing the attribute string
 * breaks deserialization.
 */
using System;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Trips;
using Newtonsoft.Json;

namespace Dalberex.Common.Models.Booking
{
    public abstract partial class BaseBooking
    {
        /// <summary>
        /// Non-nullable, so when book_from is missing from the JSON the property keeps
        /// DateTime.MinValue; the nullable dates below stay null instead.
        /// </summary>
        [JsonProperty("book_from")]
        public DateTime BookFrom { get; set; }

        [JsonProperty("book_to")]
        public DateTime BookTo { get; set; }

        [JsonProperty("booking_date")]
        public DateTime BookingDate { get; set; }

        [JsonProperty("accepted_date")]
        public DateTime? AcceptedDate { get; set; }

        [JsonProperty("booking_status")]
        public int? BookingStatus { get; set; }

        [JsonProperty("expired_by")]
        public int? ExpiredBy { get; set; }

        [JsonProperty("cancelled_by")]
        public int? CancelledBy { get; set; }

        /// <summary>
        /// Non-nullable enum: a missing payment_method leaves 0, which is FawryPOS, not Unknown or
        /// NotAssigned.
        /// </summary>
        [JsonProperty("payment_method")]
        public PaymentMethods PaymentMethod { get; set; }

        [JsonProperty("credit_card_code")]
        public string CreditCardCode { get; set; }

        [JsonProperty("rejection_reason")]
        public string RejectionReason { get; set; }

        [JsonProperty("rejection_message")]
        public string RejectionMessage { get; set; }

        [JsonProperty("vehicle_summary")]
        public VehicleSummary VehicleSummary { get; set; }

        [JsonProperty("trip_summary")]
        public TripSummary TripSummary { get; set; }

        [JsonProperty("pick_up")]
        public DeliveryLocation PickUp { get; set; }

        [JsonProperty("drop_off")]
        public DeliveryLocation DropOff { get; set; }

        [JsonProperty("km_package")]
        public KmPackage KmPackage { get; set; }

        [JsonProperty("allowed_kms")]
        public int? AllowedKms { get; set; }

        [JsonProperty("expiry_date")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Together with parent_booking_id and parent_booking_code this links an extension to the
        /// booking it extends; a missing flag reads as false.
        /// </summary>
        [JsonProperty("is_booking_extension")]
        public bool IsBookingExtension { get; set; }

        [JsonProperty("parent_booking_id")]
        public int? ParentBookingId { get; set; }

        [JsonProperty("parent_booking_code")]
        public string ParentBookingCode { get; set; }
    }

    public abstract class BaseNormalBooking : BaseBooking
    {
        [JsonProperty("booking_code")]
        public string BookingCode { get; set; }
    }

    public abstract class BaseExtendedBooking : BaseBooking
    {
        [JsonProperty("extended_booking_code")]
        public string ExtendedBookingCode { get; set; }
    }
}
