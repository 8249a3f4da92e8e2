/*
 * Loads and exposes the details of one credit note transaction for display. Navigation into the
 * page supplies a TransactionNumber; InitializeAsync then fetches the matching details from the
 * payment service and wraps them in the model the page binds to.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels
{
    public sealed class CreditNoteTransactionDetailsPageViewModel : ReactivePageViewModel
    {
        readonly IPaymentService _paymentService;

        #region Properties

        [Reactive]
        public CreditNoteTransactionDetails CreditNoteDetails { get; set; }

        #endregion

        public CreditNoteTransactionDetailsPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager, IPaymentService paymentService)
            : base(navigationService, cultureManager)
        {
            _paymentService = paymentService;

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Without a TransactionNumber parameter nothing is fetched, and CreditNoteDetails
            // keeps its default null.
            if (parameters.TryGetValue<string>("TransactionNumber", out var transactionNumber))
            {
                var response = await _paymentService.GetCreditNoteDetails(transactionNumber);
                // Setting this [Reactive] property raises a change notification, so the bound page
                // shows the loaded details.
                CreditNoteDetails = new CreditNoteTransactionDetails(response.Data);
            }
        }
    }
}
