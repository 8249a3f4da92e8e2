/*
 * Driver-side view of an extension booking. The constructor copies the owner name, owner id,
 * address and driver's total amount from the common model of the same name, then flags the booking
 * as an extension.
 */
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Modules.Vehicle.Resources;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Models.Booking.DriverBooking;


namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public sealed class ExtensionBookingDriver : BaseBooking
    {
        #region Public Data Members
        /// <summary>
        /// Captured once, at first use of the class; null if no Country is stored then.
        /// </summary>
        private static readonly Country _country = Singleton<StateManager>.Instance.GetItem("Country") as Country;
        [Reactive, JsonProperty("owner_name")]
        public string OwnerName { get; set; }
        [Reactive, JsonProperty("owner_id")]
        public string OwnerId { get; set; }
        [Reactive, JsonProperty("address")]
        public Address Address { get; set; }
        [Reactive, JsonProperty("total_payments")]
        public decimal TotalPayments { get; set; }
        /// <summary>
        /// Currency name is format argument 0 and TotalPayments is argument 1; recomputed on each
        /// read.
        /// </summary>
        public string TotalPaymentsText => string.Format(AppResource.currencyBalanceFormat, _country?.CurrencyName, TotalPayments).ConvertToCurrentCulture();
        #endregion

        #region Constructors
        /// <summary>
        /// The parameter type is fully qualified because the simple name resolves to this class.
        /// </summary>
        public ExtensionBookingDriver(Common.Models.Booking.DriverBooking.ExtensionBookingDriver baseBooking) : base(baseBooking)
        {
            OwnerName = baseBooking.OwnerName;
            OwnerId = baseBooking.OwnerId;
            Address = baseBooking.Address;
            TotalPayments = baseBooking.DriverTotalAmount;
            IsBookingExtension = true;
        }

        #endregion
    }
}
