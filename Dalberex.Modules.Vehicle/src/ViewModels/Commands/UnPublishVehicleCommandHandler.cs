/*
 * Unpublishes the vehicle shown on the details page through the vehicle service, marks
 * VehicleDetails as unpublished, and stores it under "MyVehicle" in StateManager.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;


namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    public class UnPublishVehicleCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        public UnPublishVehicleCommandHandler(VehicleDetailsPageViewModel context) : base("Vehicle", nameof(UnPublishVehicleCommandHandler), context) { }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            await Context.VehicleService.PublishVehicle(Context.Vehicle.VehicleCode, false);
            Context.VehicleDetails.IsPublished = false;
            // After this, StateManager's "MyVehicle" item holds the details with IsPublished
            // false.
            Singleton<StateManager>.Instance.SetItem("MyVehicle", Context.VehicleDetails);
            Context.HideLoading();
        }

    }
}
