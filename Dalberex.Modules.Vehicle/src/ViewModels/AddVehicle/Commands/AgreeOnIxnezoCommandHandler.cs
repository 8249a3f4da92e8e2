/*
 * Toggles cost visibility on the insurance page: each run flips IsCostVisible and makes
 * ShowDeductionDetails follow it, and validation always passes.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    public class AgreeOnIxnezoCommandHandler : BaseCommandHandler<VehicleInsurancePageViewModel>
    {
        public AgreeOnIxnezoCommandHandler(VehicleInsurancePageViewModel context) :
            base("Vehicle", "AgreeOnIxnezoCommandHandler", context)
        {
        }

        protected override Task DoHandle()
        {
            Context.IsCostVisible = !Context.IsCostVisible;
            Context.ShowDeductionDetails = Context.IsCostVisible;
            // The work is synchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }

        protected override bool DoValidate()
        {
            return true;
        }
    }
}
