/*
 * Opens the details page for the owner's selected transaction, choosing the route by its
 * TransactionType. Trip payouts, payments and credit notes each have their own page, and other
 * types do nothing.
 */
using Core.FE.XAM.Commands;
using Dalberex.Common.Enums;
using Dalberex.Modules.Payment.ViewModels.Owner;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner;

internal class OwnerTransactionSelectedCommandHandler : BaseCommandHandler<OwnerEarningsPageViewModel>
{
    public OwnerTransactionSelectedCommandHandler(OwnerEarningsPageViewModel context)
        : base(nameof(Payment), nameof(OwnerTransactionSelectedCommandHandler), context) { }

    protected override async Task DoHandle()
    {
        switch (this.Context.SelectedTransaction.TransactionType)
        {
            case PaymentType.TripPayout:
                
                // The payout details page receives the whole transaction object, not just its
                // number.
                await this.NavigationService.NavigateAsync("Payment_OwnerInvoiceTransactionDetails", new NavigationParameters
                {
                    { "OwnerTransaction", Context.SelectedTransaction }
                });

                break;
            case PaymentType.Payment:
                // Payment and credit note pages receive only TransactionNumber under the same key,
                // so they look up the rest themselves.
                await this.NavigationService.NavigateAsync("Payment_PaymentTransactionDetails", new NavigationParameters
                {
                    { "TransactionNumber", Context.SelectedTransaction.TransactionNumber }
                });
                break;
            case PaymentType.CreditNote:
                await this.NavigationService.NavigateAsync("Payment_CreditNoteTransactionDetails", new NavigationParameters
                {
                    { "TransactionNumber", Context.SelectedTransaction.TransactionNumber }
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// DoValidate reports false while no transaction is selected, so the switch above does not read
    /// a null SelectedTransaction.
    /// </summary>
    protected override bool DoValidate()
    {
        return this.Context.SelectedTransaction != null;
    }
}
