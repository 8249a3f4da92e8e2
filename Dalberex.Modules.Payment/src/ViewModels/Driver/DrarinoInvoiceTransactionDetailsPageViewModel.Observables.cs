/*
 * Factories for the observables behind an invoice transaction details page. Each one wraps a
 * single service call in Observable.FromAsync, so the call runs once per subscription, and maps
 * the BaseResponse to its Data.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class DrarinoInvoiceTransactionDetailsPageViewModel
    {
        /// <summary>
        /// Fetches the whole transaction list and picks the first entry whose TransactionNumber
        /// equals number. It emits null when nothing matches or when the response has no data or no
        /// transactions.
        /// </summary>
        private IObservable<Transaction> CreateTransactionObservable(string number) =>
            Observable
                .FromAsync(() => _paymentService.GetTransactions())
                .Select(response => response.Data?.Transactions?.FirstOrDefault(transaction => transaction.TransactionNumber == number));

        private IObservable<InvoiceDetails> CreateInvoiceDetailsObservable(string number) =>
            Observable
                .FromAsync(() => _paymentService.GetInvoiceDetails(number))
                .Select(response => response.Data);

        private IObservable<MyPaymentMethods> CreatePaymentMethodsObservable() =>
            Observable
                .FromAsync(() => _creditCardService.GetMyPaymentMethods())
                .Select(response => response.Data);

        private IObservable<BaseBooking> CreateBookingDetailsObservable(string hostNumber)
        {
            // A blank or null host number short-circuits to a single null booking without calling
            // any service.
            if (string.IsNullOrWhiteSpace(hostNumber))
            {
                return Observable.Return<BaseBooking>(null);
            }

            // The ordinal "EXB-" prefix routes to the extended booking call and anything else to
            // the regular one, so "EXB-7" and "ABC-7" take different endpoints. Both results are
            // cast to BaseBooking, so subscribers see one type.
            return hostNumber.StartsWith("EXB-", StringComparison.Ordinal)
                ? Observable.FromAsync(() => _paymentService.GetDriverExtendedBookingDetails(hostNumber)).Select(response => (BaseBooking)response.Data)
                : Observable.FromAsync(() => _paymentService.GetDriverBookingDetails(hostNumber)).Select(response => (BaseBooking)response.Data);
        }
    }
}
