/*
 * Publishes a vehicle from its details page when its daily rate is above zero; otherwise it opens
 * the pricing page in publish mode with the vehicle details. If there is no custom schedule
 * periods list, it first removes the first-publish flag from StateManager and saves a default
 * Always schedule, then publishes. After publishing, both VehicleDetails and Vehicle are marked
 * published, the page recomputes its vehicle state, and a success alert is shown.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    public class PublishVehicleCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        

        public PublishVehicleCommandHandler(VehicleDetailsPageViewModel context) : base("Vehicle", nameof(PublishVehicleCommandHandler), context) { }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // Example: DailyRate 0 skips publishing entirely and opens Vehicle_Pricing instead.
            if (Context.VehicleDetails.TripPreferences.DailyRate > 0)
            {
                // A non-null CustomSchedulePeriods list, even an empty one, counts as an existing
                // schedule and publishes directly.
                if (Context.VehicleDetails.Schedule.CustomSchedulePeriods is not null)
                {

                    await Context.VehicleService.PublishVehicle(Context.Vehicle.VehicleCode, true);
                    // Both local copies are flagged as published before DetermineVehicleState
                    // runs.
                    Context.VehicleDetails.IsPublished = true;
                    Context.Vehicle.IsPublished = true;
                    await Context.DetermineVehicleState();
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.publishedSuccessfully,
                        AppResource.nowDriverCheckCar, Core.FE.XAM.Resources.AppResource.ok);
                }
                else
                {
                    // The first-publish flag is removed only on this no-schedule path.
                    Singleton<StateManager>.Instance.DeleteItem("isCarFirstPublished");

                    // ScheduleType.Always is sent as the default when no schedule exists, so
                    // publishing never runs without a schedule.
                    await Context.VehicleService.UpdateSchedule(new AddSchedule()
                    {
                        VehicleCode = Context.Vehicle.VehicleCode,
                        ScheduleType = (short)Enums.ScheduleType.Always
                    });
                    await Context.VehicleService.PublishVehicle(Context.Vehicle.VehicleCode, true);
                    Context.VehicleDetails.IsPublished = true;
                    Context.Vehicle.IsPublished = true;
                    await Context.DetermineVehicleState();
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.publishedSuccessfully,
                        AppResource.nowDriverCheckCar, Core.FE.XAM.Resources.AppResource.ok);

                }
            }
            else
            {
                Context.HasCheckedRemoteVehicle = false;
                await Context.NavigationService.NavigateAsync("Vehicle_Pricing", new NavigationParameters{
               {"PricingPageMode",PricingPageMode.Publish },
               {"Vehicle",Context.VehicleDetails }
           });
            }

            // Runs after either branch, including after the pricing navigation has completed.
            Context.HideLoading();

        }


    }
}
