/*
 * Driver-side booking models: a driver booking type with no members beyond the common
 * BookingDriver, a book command, and a distance and earnings pair. The book command covers one or
 * several vehicles for a period, with an optional km package, delivery locations, payment method
 * and card.
 */
using System.Collections.Generic;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Booking;

namespace Dalberex.Modules.Vehicle.Models.Booking.DriverBooking
{
    public class NormalBookingDriver : Common.Models.Booking.DriverBooking.BookingDriver
    {
    }

    public sealed class BookCommand
    {
        public string VehicleCode { get; set; }

        public List<string> VehicleCodes { get; set; }

        public string BookFrom { get; set; }

        public string BookTo { get; set; }

        public int? KmPackageId { get; set; }

        public DeliveryLocation PickupDeliveryLocation { get; set; }

        public DeliveryLocation DropOffDeliveryLocation { get; set; }

        public PaymentMethods PaymentMethod { get; set; }

        public string CardCode { get; set; }
    }

    public sealed class DistanceAndEarnings
    {
        /// <summary>
        /// Both values are nullable, so a missing value stays distinct from zero.
        /// </summary>
        public double? Distance { get; set; }

        public double? Earnings { get; set; }
    }
}
