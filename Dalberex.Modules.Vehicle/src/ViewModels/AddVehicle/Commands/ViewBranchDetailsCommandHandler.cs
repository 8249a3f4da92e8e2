/*
 * Handles the view-branch-details command by showing and then hiding the loading indicator and
 * returning a completed task, with no service call or navigation.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal class ViewBranchDetailsCommandHandler : BaseCommandHandler<RepairLocationsPageViewModel>
    {
        public ViewBranchDetailsCommandHandler(RepairLocationsPageViewModel context) : base(nameof(Vehicle), nameof(ViewBranchDetailsCommandHandler), context)
        {
        }

        protected override Task DoHandle()
        {
            Context.ShowLoading();
            
            Context.HideLoading();
            
            return Task.CompletedTask;
        }
    }
}
