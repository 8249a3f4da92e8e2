/*
 * Holds one booking's choices: the vehicle, start and end dates, pickup and drop-off delivery
 * locations, kilometre package, payment method and card; CartItem keeps one as its BookCriteria.
 */
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Booking;
using System;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BookingCriteria
    {
        public string VehicleCode { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public DeliveryLocation PickupDeliveryLocation { get; set; }

        public DeliveryLocation DropOffDeliveryLocation { get; set; }

        public KmPackage KmPackage { get; set; }

        public PaymentMethods PaymentMethod { get; set; }

        public string CardCode { get; set; }
    }
}
