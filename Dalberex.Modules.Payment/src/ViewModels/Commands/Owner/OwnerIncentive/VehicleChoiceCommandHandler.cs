/*
 * Lets the owner pick which vehicle's financial summary is shown. If there are no summaries it
 * shows an alert. Otherwise it opens an action sheet with one button per summary, labelled with
 * the vehicle's make and model.
 */
using Core.FE.XAM.Commands;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.ViewModels.Owner;
using Prism.Services;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner.OwnerIncentive;

internal sealed class VehicleChoiceCommandHandler : BaseCommandHandler<OwnerIncentivePageViewModel>
{
    public VehicleChoiceCommandHandler(OwnerIncentivePageViewModel context)
        : base(nameof(Payment), nameof(CalculateProfitsCommandHandler), context) { }

    protected override async Task DoHandle()
    {
        // A null or empty list stops here after the alert, so the sheet is never opened with no
        // buttons.
        if (Context.FinancialSummaries == null || Context.FinancialSummaries.Count == 0)
        {
            await Context.PageDialogService.DisplayAlertAsync(Dalberex.Common.Resources.AppResource.dalberex, "You have listed no cars.", AppResource.ok);
            return;
        }

        // Each button carries its own summary, which comes back as selFs when tapped and becomes
        // CurrentFinancialSummary.
        var filterSheet = Context.FinancialSummaries.Select(fs =>
                ActionSheetButton.CreateButton(fs.VehicleSummary.MakeAndModel,
                    ((selFs) =>
                    {
                        Context.CurrentFinancialSummary = selFs;
                    }),
                fs)).ToArray();

        await Context.PageDialogService.DisplayActionSheetAsync(AppResource.vehicle, filterSheet);
    }
}
