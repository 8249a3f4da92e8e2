/*
 * Loads and shows the details of one payment transaction. InitializeAsync takes a title and a
 * transaction number from a DrarinoTransaction or OwnerTransaction passed as "Transaction". A
 * separate "TransactionNumber" parameter can override that number. It then asks
 * ITransactionsService for the details and publishes them through the reactive PaymentDetails
 * property. Errors pushed to Exceptions go to the injected handler, and the busy flag follows
 * NoCommandsIsExecuting.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Disposables;

namespace Dalberex.Modules.Payment.ViewModels
{
    public sealed class PaymentTransactionDetailsPageViewModel : ReactivePageViewModel
    {
        #region Fields

        private readonly ITransactionsService _transactionsService;

        #endregion

        #region Properties

        [Reactive] public PaymentTransactionDetails PaymentDetails { get; set; }

        #endregion

        #region Constructor

        public PaymentTransactionDetailsPageViewModel(INavigationService navigationService, ICultureManager cultureManager,
            IExceptionHandler exceptionHandler, ITransactionsService transactionsService) : base(navigationService, cultureManager)
        {
            _transactionsService = transactionsService;

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        #endregion

        #region Lifecycle

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            string transactionNo = null;
            string transactionNumber = null;

            // The two transaction types are tried in turn. With null parameters both checks are
            // false, and the title and number stay null.
            if (parameters?.TryGetValue("Transaction", out DrarinoTransaction drarinoTransaction) == true)
            {
                if (drarinoTransaction != null)
                {
                    transactionNo = drarinoTransaction.Title;
                    transactionNumber = drarinoTransaction.TransactionNumber;
                }
            }
            else if (parameters?.TryGetValue("Transaction", out OwnerTransaction ownerTransaction) == true)
            {
                if (ownerTransaction != null)
                {
                    transactionNo = ownerTransaction.Title;
                    transactionNumber = ownerTransaction.TransactionNumber;
                }
            }

            // Title is assigned even when no transaction was found, so in that case it becomes
            // null.
            Title = transactionNo;

            // An explicit number wins. With a transaction numbered A1 and TransactionNumber B2,
            // details are fetched for B2 while the title still comes from the transaction.
            if (parameters?.TryGetValue("TransactionNumber", out string paramTransactionNumber) == true)
            {
                transactionNumber = paramTransactionNumber;
            }

            // A null, empty or whitespace number skips the fetch, and PaymentDetails keeps its
            // previous value.
            if (!string.IsNullOrWhiteSpace(transactionNumber))
            {
                var paymentDetailsResult = await _transactionsService.GetPaymentDetails(transactionNumber);
                var paymentDetails = paymentDetailsResult;
                PaymentDetails = new PaymentTransactionDetails(paymentDetails.Data);
            }
        }

        #endregion
    }
}
