/*
 * Builds the driver's view of a booking from a NormalBookingDriver. The base constructor fills the
 * shared booking data, and the owner, address, payment and extension fields are copied here. The
 * JsonProperty names set how the owner, address and total fields serialize with Newtonsoft.Json.
 */
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public sealed class BookingDriver : BaseBooking
    {
        #region Properties

        #region Raise Property

        [Reactive, JsonProperty("owner_name")] public string OwnerName { get; set; }
        [Reactive, JsonProperty("owner_id")] public string OwnerId { get; set; }
        [Reactive, JsonProperty("address")] public Address Address { get; set; }
        [Reactive, JsonProperty("total_payments")] public decimal TotalPayments { get; set; }

        #endregion

        #endregion

        #region CTOR

        #region Full CTOR

        /// <summary>
        /// TotalPayments takes the driver's amount, not an overall total; the extension and
        /// parent-booking fields are set after the base constructor has run.
        /// </summary>
        public BookingDriver(NormalBookingDriver normalBookingDriver) : base(normalBookingDriver)
        {
            OwnerName = normalBookingDriver.OwnerName;
            OwnerId = normalBookingDriver.OwnerId;
            Address = normalBookingDriver.Address;
            TotalPayments = normalBookingDriver.DriverTotalAmount;
            IsBookingExtension = normalBookingDriver.IsBookingExtension;
            ParentBookingId = normalBookingDriver.ParentBookingId;
            ParentBookingCode = normalBookingDriver.ParentBookingCode;
        }

        #endregion

        #endregion
    }
}
