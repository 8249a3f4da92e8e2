/*
 * Opens the invoice details page for the selected expected earning by building a navigation
 * command and running it at once.
 */
using Core.FE.XAM.Commands;
using Dalberex.Modules.Payment.ViewModels.Owner;
using Prism.Navigation;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner;

internal class SelectedEarningCommandHandler : BaseCommandHandler<OwnerExpectedEarningsPageViewModel>
{
    public SelectedEarningCommandHandler(OwnerExpectedEarningsPageViewModel context) 
        : base(nameof(Payment), nameof(SelectedEarningCommandHandler), context) { }

    protected override Task DoHandle()
    {
        // Passes the earning under "OwnerExpectedEarning" to the same page the transaction handler
        // opens with "OwnerTransaction".
        Context.DetailsCommand = new NavigationCommandHandler(NavigationService).OpenPage("Payment_OwnerInvoiceTransactionDetails", new NavigationParameters { { "OwnerExpectedEarning", Context.SelectedEarning } });
        Context.DetailsCommand.Execute();

        // Nothing is awaited, so an already completed task is returned.
        return Task.FromResult(0);
    }
}
