/*
 * Declares the asynchronous payment queries a caller can await. They cover the transaction list;
 * payment, invoice and credit note details looked up by number; expected earnings; a quoted
 * invoice for a prospective booking; the invoices of one booking; and invoice line items by host
 * number. Each result arrives wrapped in a BaseResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.BookingInvoice;

namespace Dalberex.Modules.Payment.Services
{
    public interface ITransactionsService
    {
        Task<BaseResponse<PaymentTransactions>> GetTransactions();
        Task<BaseResponse<PaymentDetails>> GetPaymentDetails(string paymentNumber);
        Task<BaseResponse<InvoiceDetails>> GetInvoiceDetails(string invoiceNumber);
        Task<BaseResponse<CreditNote>> GetCreditNoteDetails(string creditNoteNumber);
        Task<BaseResponse<List<ExpectedEarnings>>> GetExpectedEarnings();
        /// <summary>
        /// Only the vehicle code, booking window and duration are required. The booking time,
        /// pick-up and drop-off distances, km percentages and km limit default to null when
        /// omitted.
        /// </summary>
        Task<BaseResponse<ExpectedBookingInvoice>> GetExpectedBookingInvoiceDetails(string vehicleCode, string bookFrom, string bookTo, int duration, TimeSpan? bookingTime = null, double? pickUpDistance = null, double? dropOffDistance = null, double? kmDistancePercentage = null, double? kmDiscountPercentage = null, int? kmLimit = null);
        Task<BaseResponse<TransactionInvoices>> GetBookingInvoices(string bookingCode);
        Task<BaseResponse<InvoiceLineItems>> GetInvoiceLineItemsByInvoiceHostNumber(string hostNumber, string signature = null);
    }
}
