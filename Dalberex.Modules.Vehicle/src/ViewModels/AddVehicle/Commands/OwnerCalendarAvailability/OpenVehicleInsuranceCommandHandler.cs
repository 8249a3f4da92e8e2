/*
 * On a first publish, builds a custom schedule from the selected dates, stores it and the vehicle
 * details in the shared state manager, then opens the vehicle insurance page; otherwise it runs
 * the availability update command.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands.OwnerCalendarAvailability
{
    internal sealed class OpenVehicleInsuranceCommandHandler : BaseCommandHandler<OwnerCalendarAvailabilityPageViewModel>
    {
        public OpenVehicleInsuranceCommandHandler(OwnerCalendarAvailabilityPageViewModel context) : base(nameof(Vehicle), nameof(OpenVehicleInsuranceCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // For an already published vehicle, availability is saved by the update command and no
            // navigation happens.
            if (!Context.IsFirstPublish)
            {
                Context.UpdateVehicleAvailabilityCommand.Execute(null);
                return;
            }

            Context.AddSchedule.ScheduleType = (short)ScheduleType.Custom;
            // A null selection becomes an empty list, so the periods are built from no dates
            // instead of failing.
            Context.AddSchedule.CustomSchedulePeriods = UpdateVehicleAvailabilityCommandHandler.ToPeriods(Context.SelectedDates ?? new List<DateTime>());
            // Both items are stored before navigating, so they are already in place when the
            // insurance page opens.
            Singleton<StateManager>.Instance.SetItem("AddSchedule", Context.AddSchedule);
            Singleton<StateManager>.Instance.SetItem("MyVehicle", Context.VehicleDetails);
            await Context.NavigationService.NavigateAsync($"Vehicle_{C.VEHICLE_INSURANCE_KEY}", new NavigationParameters { { "VehicleCode", Context.VehicleDetails?.VehicleCode } });
        }
    }
}
