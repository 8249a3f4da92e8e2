/*
 * Reloads the owner's transactions by raising the list's refreshing flag and then awaiting the
 * view model's LoadData.
 */
using Core.FE.XAM.Commands;
using Dalberex.Modules.Payment.ViewModels.Owner;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner;

internal class RefreshOwnerTransactionsCommandHandler : BaseCommandHandler<OwnerEarningsPageViewModel>
{
    public RefreshOwnerTransactionsCommandHandler(OwnerEarningsPageViewModel context)
        : base(nameof(Payment), nameof(RefreshOwnerTransactionsCommandHandler), context) { }

    protected override async Task DoHandle()
    {
        // Set before loading so the list shows its refresh state; this handler never clears it.
        this.Context.IsTransactionsListRefreshing = true;
        await this.Context.LoadData();
    }
}
