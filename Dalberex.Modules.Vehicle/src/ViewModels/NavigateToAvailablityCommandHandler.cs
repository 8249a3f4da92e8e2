/*
 * Opens the vehicle availability editor for the vehicle shown on the details page. It copies that
 * vehicle's schedule periods, schedule type and code into the shared StateManager under
 * "AddSchedule", which the target page can read. It also clears the "isCarFirstPublished" entry
 * and passes isFirstPublish false, marking this as an edit rather than a first publish.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Prism.Navigation;
using Dalberex.Modules.Vehicle.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    internal  class NavigateToAvailablityCommandHandler : BaseCommandHandler<VehicleDetailsPageViewModel>
    {
        public NavigateToAvailablityCommandHandler(VehicleDetailsPageViewModel context) : base("Vehicle", nameof(NavigateToAvailablityCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            Singleton<StateManager>.Instance.SetItem("AddSchedule", new AddSchedule()
            {
                CustomSchedulePeriods = Context.VehicleDetails.Schedule.CustomSchedulePeriods,
                ScheduleType = Context.VehicleDetails.Schedule.ScheduleType,
                VehicleCode = Context.VehicleDetails.VehicleCode
            });
            Singleton<StateManager>.Instance.DeleteItem("isCarFirstPublished");
            await Context.NavigationService.NavigateAsync("Vehicle_VehicleAvailability", new NavigationParameters()
            {
                { "isFirstPublish", false }
            });
            // Runs only after the navigation task completes, so the loading overlay covers the
            // page transition.
            Context.HideLoading();
        }
    }
}
