/*
 * Internal service over the 'payment/transactions' route offering transaction, payment, invoice,
 * credit note, earnings and invoice line item lookups, all through IDataService.Get. Methods that
 * need the caller's phone number first await the injected user settings manager, then add
 * MobilePhoneNumber to the request. The others forward their identifiers directly and return Get's
 * task without awaiting it. Several actions match ones in PaymentService but differ in their
 * parameters, notably the booking-invoice and expected-invoice calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;

namespace Dalberex.Modules.Payment.Services
{
    internal class TransactionsService : BaseService, ITransactionsService
    {
        private readonly IUserSettingsManager _userSettingsManager;
        public TransactionsService(IDataService dataService,
            IUserSettingsManager userSettingsManager) : base(dataService, "payment/transactions")
        {
            _userSettingsManager = userSettingsManager;
        }

        /// <summary>
        /// As in PaymentService, the settings lookup must complete and return a non-null object
        /// before the phone number can be placed in the request.
        /// </summary>
        public async Task<BaseResponse<PaymentTransactions>> GetTransactions()
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<PaymentTransactions>(BaseServiceName, "account_transactions",
                new
                {
                    MobilePhoneNumber = user.MobilePhoneNumber
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Keyed by the payment number only; no user settings are read.
        /// </summary>
        public Task<BaseResponse<PaymentDetails>> GetPaymentDetails(string paymentNumber)
        {
            return DataService.Get<PaymentDetails>(BaseServiceName, "payment_details", new
            {
                PaymentNumber = paymentNumber
            });
        }

        public Task<BaseResponse<InvoiceDetails>> GetInvoiceDetails(string invoiceNumber)
        {
            return DataService.Get<InvoiceDetails>(BaseServiceName, "invoice_details", new
            {
                InvoiceNumber = invoiceNumber
            });
        }

        public Task<BaseResponse<CreditNote>> GetCreditNoteDetails(string creditNoteNumber)
        {
            return DataService.Get<CreditNote>(BaseServiceName, "credit_note_details", new
            {
                CreditNoteNumber = creditNoteNumber
            });
        }

        /// <summary>
        /// Asks for CacheAndDataThenExpire, while the other reads in this class leave the data
        /// source at Get's default.
        /// </summary>
        public async Task<BaseResponse<List<ExpectedEarnings>>> GetExpectedEarnings()
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<List<ExpectedEarnings>>(BaseServiceName, "expected_earnings",
                new
                {
                    MobilePhoneNumber = user.MobilePhoneNumber
                }, dataSource: DataSource.CacheAndDataThenExpire)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Here bookFrom and bookTo are required and come before duration, unlike the
        /// PaymentService version. The duration is sent as BookDuration, and the three km values
        /// are forwarded unchanged, as null when omitted.
        /// </summary>
        public async Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode, string bookFrom, string bookTo, int duration, System.TimeSpan? bookingTime = null, double? pickUpDistance = null, double? dropOffDistance = null, double? kmDistancePercentage = null, double? kmDiscountPercentage = null, int? kmLimit = null)
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<ExpectedBookingInvoice>(BaseServiceName, "booking_expected_invoice",
                    new
                    {
                        MobilePhoneNumber = user.MobilePhoneNumber,
                        VehicleCode = vehicleCode,
                        BookFrom = bookFrom,
                        BookTo = bookTo,
                        BookDuration = duration,
                        BookingTime = bookingTime,
                        PickUpDistance = pickUpDistance,
                        DropOffDistance = dropOffDistance,
                        KmDistancePercentage = kmDistancePercentage,
                        KmDiscountPercentage = kmDiscountPercentage,
                        KmLimit = kmLimit
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike either PaymentService overload, the phone number always comes from the current
        /// user settings, never from a caller argument, so this call waits on the settings lookup
        /// first.
        /// </summary>
        public async Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode)
        {
            var user = await _userSettingsManager.GetSettings();

            return await DataService.Get<TransactionInvoices>(BaseServiceName, "booking_invoices",
                new
                {
                    MobilePhoneNumber = user.MobilePhoneNumber,
                    BookingCode = bookingCode
                })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Keyed by the invoice host number. The signature is optional and is sent as null when
        /// omitted.
        /// </summary>
        public Task<BaseResponse<InvoiceLineItems>> GetInvoiceLineItemsByInvoiceHostNumber(string hostNumber,
            string signature = null)
        {
            return DataService.Get<InvoiceLineItems>(BaseServiceName, "get_invoice_line_items_by_invoice_host_number",
                new
                {
                    HostNumber = hostNumber,
                    Signature = signature
                });
        }
    }
}
