/*
 * Owner-side booking view data: each constructor lets BaseBooking copy the shared fields, then
 * copies the driver details and the owner's total amount into reactive properties that raise
 * change notifications when set. JsonProperty maps each property to a snake_case JSON key.
 * Extension bookings are also flagged and detached from any parent booking.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Resources;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Dalberex.Common.Extensions;
using Dalberex.Common.Models.Booking.OwnerBooking;


namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public sealed class BookingOwner : BaseBooking
    {
        #region Public Data Members
        /// <summary>
        /// Read once, when the class is first used; if the state manager holds no Country then, or
        /// holds another type, this stays null and the currency name formats as an empty string.
        /// </summary>
        private static readonly Country _country = Singleton<StateManager>.Instance.GetItem("Country") as Country;
        [Reactive, JsonProperty("driver_name")]
        public string DriverName { get; set; }
        [Reactive, JsonProperty("driver_id")]
        public string DriverId { get; set; }
        [Reactive, JsonProperty("driver_phone_number")]
        public string DriverPhoneNumber { get; set; }
        [Reactive, JsonProperty("driver_image")]
        public Image DriverImage { get; set; }
        [Reactive, JsonProperty("address")]
        public Address Address
        {
            get;
            set;
        }

        [Reactive, JsonProperty("total_earnings")]
        public decimal TotalEarnings { get; set; }
        /// <summary>
        /// Recomputed on each read, with the currency name as format argument 0 and TotalEarnings
        /// as argument 1; it raises no change event of its own.
        /// </summary>
        public string TotalEarningsText => string.Format(AppResource.currencyBalanceFormat, _country?.CurrencyName, TotalEarnings).ConvertToCurrentCulture();
        #endregion

        #region Constructors
        /// <summary>
        /// OwnerTotalAmount feeds TotalEarnings; the other fields copy across under the same names.
        /// </summary>
        public BookingOwner(NormalBookingOwner normalBookingOwner) : base(normalBookingOwner)
        {
            DriverName = normalBookingOwner.DriverName;
            DriverId = normalBookingOwner.DriverId;
            DriverPhoneNumber = normalBookingOwner.DriverPhoneNumber;
            DriverImage = normalBookingOwner.DriverImage;
            TotalEarnings = normalBookingOwner.OwnerTotalAmount;
            Address = normalBookingOwner.Address;
        }

        /// <summary>
        /// The parent booking id and code are nulled after the base constructor runs, so anything
        /// it assigned to them is replaced.
        /// </summary>
        public BookingOwner(ExtensionBookingOwner extensionBookingOwner) : base(extensionBookingOwner)
        {
            DriverName = extensionBookingOwner.DriverName;
            DriverId = extensionBookingOwner.DriverId;
            DriverPhoneNumber = extensionBookingOwner.DriverPhoneNumber;
            DriverImage = extensionBookingOwner.DriverImage;
            TotalEarnings = extensionBookingOwner.OwnerTotalAmount;
            IsBookingExtension = true;
            ParentBookingId = null;
            ParentBookingCode = null;
        }

        #endregion
    }
}
