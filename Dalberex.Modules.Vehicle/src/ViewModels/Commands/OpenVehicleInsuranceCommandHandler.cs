/*
 * Saves the availability schedule chosen on VehicleAvailabilityPageViewModel. It copies the
 * selected index into AddSchedule.ScheduleType, stops early for an empty Custom schedule, and
 * stores the schedule and vehicle in StateManager. On a first publish it moves on to the owner
 * calendar availability page. Otherwise it updates the schedule, publishes the vehicle if needed,
 * shows a result alert, refreshes the stored vehicle from GetMyVehicles and goes back.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    internal class OpenVehicleInsuranceCommandHandler : BaseCommandHandler<VehicleAvailabilityPageViewModel>
    {
        public OpenVehicleInsuranceCommandHandler(VehicleAvailabilityPageViewModel context) : base("Vehicle", nameof(OpenVehicleInsuranceCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            // The selected index is cast directly to the schedule type, so the order of the
            // choices must match the ScheduleType values.
            Context.AddSchedule.ScheduleType = (short)Context.SelectedIndex;
            // A Custom type with no custom periods has nothing to save, so the command stops here
            // without storing state or calling the service.
            if (Context.AddSchedule.ScheduleType == (short)Enums.ScheduleType.Custom && Context.AddSchedule.CustomSchedulePeriods.Count == 0)
            {
                Context.HideLoading();

                return;
            }

            // Both items are stored before branching, so they are present on the first-publish
            // path as well as the update path.
            Singleton<StateManager>.Instance.SetItem("AddSchedule", Context.AddSchedule);
            Singleton<StateManager>.Instance.SetItem("MyVehicle", Context.VehicleDetails);

            if (Context.isFirstPublish)
            {
                await Context.NavigationService.NavigateAsync("Vehicle_OwnerCalendarAvailability");
            }
            else
            {
                await Context.VehicleService.UpdateSchedule(Context.AddSchedule);
                // An unpublished vehicle is published right after its schedule is saved and gets
                // the publish alert; an already published one gets an edited message naming its
                // make and model.
                if (!Context.VehicleDetails.IsPublished)
                {
                    await Context.VehicleService.PublishVehicle(Context.VehicleDetails.VehicleCode, true);
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.publishedSuccessfully,
                        AppResource.nowDriverCheckCar, Core.FE.XAM.Resources.AppResource.ok);
                }
                else
                {
                    await Context.PageDialogService.DisplayAlertAsync(null, string.Format(AppResource.hasBeenEdited, Context.VehicleDetails.VehicleMakeAndModel), Core.FE.XAM.Resources.AppResource.ok);
                }
                // Refetches the owner's vehicles so "MyVehicle" holds the server's copy; if no
                // vehicle has a matching code, FirstOrDefault stores null.
                BaseResponse<System.Collections.Generic.List<MyVehicle>> response = await Context.VehicleService.GetMyVehicles();
                MyVehicle vehicle = response.Data.FirstOrDefault(V => V.VehicleCode == Context.VehicleDetails.VehicleCode);
                Singleton<StateManager>.Instance.SetItem("MyVehicle", vehicle);
                await Context.NavigationService.GoBackAsync();
            }

            // Reached on both branches; the early return above hides loading itself.
            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            // Whether the handler may run rests on SelectedScheduleType's own Validate result.
            return Context.SelectedScheduleType.Validate();
        }

    }
}
