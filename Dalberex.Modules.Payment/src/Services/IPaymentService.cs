/*
 * Contract for payment calls. It covers criminal record updates, transaction lists and details,
 * invoices and credit notes, and expected earnings. It also covers booking quotes and invoices,
 * driver and owner booking details, settings, vehicle financial summaries, owner profits and price
 * categories. After these come the same account, referral, promo and seasonal price members as
 * IBookingEventsService. Every call is asynchronous and wraps its result in BaseResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Booking.OwnerBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Payment.Models.Booking;
using SeasonalPriceInfo = Dalberex.Common.Models.SeasonalPriceInfo;

namespace Dalberex.Modules.Payment.Services
{
    public interface IPaymentService
    {
        /// <summary>
        /// The two optional arguments default to empty strings, not null, so implementations
        /// receive "" when callers omit them.
        /// </summary>
        Task<BaseResponse<bool>> UpdateCriminalRecord(string scannedCopyImageCode, string scannedBackImageCode = "", string issueDate = "");
        /// <summary>
        /// One PaymentTransactions object rather than a list; its transactions feed the observable
        /// row classes.
        /// </summary>
        Task<BaseResponse<PaymentTransactions>> GetTransactions();
        /// <summary>
        /// Payment details are looked up by payment number, invoices by invoice number, and credit
        /// notes by credit note number.
        /// </summary>
        Task<BaseResponse<PaymentDetails>> GetPaymentDetails(string paymentNumber);
        Task<BaseResponse<InvoiceDetails>> GetInvoiceDetails(string invoiceNumber);
        Task<BaseResponse<List<ExpectedEarnings>>> GetExpectedEarnings();
        /// <summary>
        /// Quote for a vehicle and an int duration. Booking time, pick-up and drop-off distances
        /// and the booking range are optional and null when omitted.
        /// </summary>
        Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode, int duration, TimeSpan? bookingTime = null, double? pickuUpDistance = null, double? dropOffDistance = null, string bookFrom = null, string bookTo = null);
        /// <summary>
        /// Overloaded: this form takes only a booking code, and the other adds a leading number.
        /// </summary>
        Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode);
        Task<BaseResponse<CreditNote>> GetCreditNoteDetails(string creditNoteNumber);
        Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string number, string bookingCode);
        /// <summary>
        /// Driver and owner details come by host number; the extended variants come by extended
        /// booking code instead.
        /// </summary>
        Task<BaseResponse<BookingDriver>> GetDriverBookingDetails(string hostNumber);
        Task<BaseResponse<ExtensionBookingDriver>> GetDriverExtendedBookingDetails(string extendedBookingCode);
        Task<BaseResponse<BookingOwner>> GetOwnerBookingDetails(string hostNumber);
        Task<BaseResponse<ExtensionBookingOwner>> GetOwnerExtendedBookingDetails(string extendedBookingCode);
        /// <summary>
        /// Settings arrive as a list of Setting entries with no filter argument.
        /// </summary>
        Task<BaseResponse<List<Setting>>> GetSettings();
        /// <summary>
        /// Owner-side reports: financial summaries per vehicle, profit details, and the list of
        /// price categories.
        /// </summary>
        Task<BaseResponse<List<VehicleFinancialSummary>>> GetVehiclesFinancialSummaries();
        Task<BaseResponse<List<OwnerProfitDetails>>> GetOwnerProfitDetails();
        Task<BaseResponse<List<PriceCategory>>> GetPriceCategories();
        /// <summary>
        /// From here on, the members match IBookingEventsService one for one.
        /// </summary>
        Task<BaseResponse<bool>> CreateUserAccount(CreatePaymentAccountRequest createPaymentAccountRequest);
        Task<BaseResponse<string>> GetUserReferralCode();
        Task<BaseResponse<bool>> UpdateUserInvitationCode(string invitationCode);
        Task<BaseResponse<string>> GetUserInvitationCode();
        Task<BaseResponse<List<Referral>>> GetUserPendingReferrals();
        Task<BaseResponse<List<Referral>>> GetUserActivatedReferrals();
        Task<BaseResponse<int>> GetOwnerTotalNumberOfDaysAfterReferral();
        Task<BaseResponse<List<DriverReferralConfig>>> GetDefaultDriverReferralConfigurations();
        Task<BaseResponse<List<DriverCurrentReferralConfig>>> GetCurrentDriverReferralConfigurations();
        Task<BaseResponse<List<OwnerReferralConfig>>> GetDefaultOwnerReferralConfigurations();
        Task<BaseResponse<List<OwnerCurrentReferralConfig>>> GetCurrentOwnerReferralConfigurations();
        Task<BaseResponse<bool>> ActivateUserPromoCode(PromoCodeRequest promoCodeRequest);
        Task<BaseResponse<List<Promo>>> GetUserPromos(int userTypeId);
        /// <summary>
        /// Both bounds of the booking range default to null when omitted.
        /// </summary>
        Task<BaseResponse<SeasonalPriceInfo>> GetSeasonalPriceVehicle(string bookFrom = null, string bookTo = null);
    }
}
