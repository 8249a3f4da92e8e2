/*
 * Shows the owner incentive page view model's loading indicator, checks whether a current
 * financial summary exists, and hides the indicator again on both paths before returning an
 * already completed task.
 */
using Core.FE.XAM.Commands;
using Dalberex.Modules.Payment.ViewModels.Owner;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner.OwnerIncentive;

public sealed class CalculateProfitsCommandHandler : BaseCommandHandler<OwnerIncentivePageViewModel>
{
    public CalculateProfitsCommandHandler(OwnerIncentivePageViewModel context)
        : base(nameof(Payment), nameof(CalculateProfitsCommandHandler), context) { }

    protected override Task DoHandle()
    {
        // When there is no current financial summary, loading is hidden before the early
        // return.
        Context.ShowLoading();

        if (this.Context.CurrentFinancialSummary == null)
        {
            Context.HideLoading();
            return Task.CompletedTask;
        }

        // Reached only when a summary exists; this call keeps every ShowLoading paired with a
        // HideLoading.
        Context.HideLoading();

        return Task.CompletedTask;
    }
}
