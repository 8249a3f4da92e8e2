/*
 * Saves an owner's availability calendar as a custom schedule. The selected dates become runs of
 * consecutive available days, which are written into the view model's AddSchedule, stored in
 * shared state and sent to the vehicle service. After saving, it may publish the vehicle, then
 * either hands the result to the view model's OnSubmitAction or shows a success alert, and finally
 * navigates back. Loading is shown for the whole sequence and hidden even if a call throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands.OwnerCalendarAvailability
{
    internal sealed class UpdateVehicleAvailabilityCommandHandler : BaseCommandHandler<OwnerCalendarAvailabilityPageViewModel>
    {
        public UpdateVehicleAvailabilityCommandHandler(OwnerCalendarAvailabilityPageViewModel context) : base(nameof(Vehicle), nameof(UpdateVehicleAvailabilityCommandHandler), context)
        {
        }

        /// <summary>
        /// The calendar selects the days the car is unavailable, while a custom period holds days
        /// it is available (as UpdateAllVehiclesTripPreferences writes them), so the periods are
        /// the year from today without the selected days.
        /// </summary>
        internal static List<CustomSchedulePeriods> ToPeriods(IEnumerable<DateTime> unavailableDates)
        {
            // Dates are reduced to their day part, so a selection that carries a time of day still
            // excludes the whole day.
            var unavailable = new HashSet<DateTime>(unavailableDates.Select(day => day.Date));
            var periods = new List<CustomSchedulePeriods>();
            DateTime? start = null;
            DateTime? previous = null;
            foreach (var date in DateTimeHandler.RangeToListDateTime(DateTime.Today, DateTime.Today.AddDays(365)).Where(day => !unavailable.Contains(day)))
            {
                // A gap closes the current run. With available days 1, 2, 4 and 5, reaching 4
                // after 2 emits period 1–2, and a new run starts at 4.
                if (previous.HasValue && date != previous.Value.AddDays(1))
                {
                    periods.Add(CreatePeriod(start.Value, previous.Value));
                    start = null;
                }

                start ??= date;
                previous = date;
            }

            // Closes the last open run. If every day is unavailable, the loop never sets start and
            // the list stays empty.
            if (start.HasValue)
            {
                periods.Add(CreatePeriod(start.Value, previous.Value));
            }

            return periods;
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            try
            {
                Context.AddSchedule.ScheduleType = (short)ScheduleType.Custom;
                Context.AddSchedule.CustomSchedulePeriods = ToPeriods(Context.SelectedDates ?? new List<DateTime>());
                // An existing vehicle code is kept; VehicleDetails only fills it when it is
                // missing.
                Context.AddSchedule.VehicleCode ??= Context.VehicleDetails?.VehicleCode;
                // The schedule is stored in shared state before the update call, so it is stored
                // even if that call fails.
                Singleton<StateManager>.Instance.SetItem("AddSchedule", Context.AddSchedule);

                var result = await Context.VehicleService.UpdateSchedule(Context.AddSchedule);
                // Publishing depends only on ShouldPublish and the vehicle details, not on the
                // update result.
                if (Context.ShouldPublish && Context.VehicleDetails != null)
                {
                    await Context.VehicleService.PublishVehicle(Context.VehicleDetails.VehicleCode, true);
                }

                if (Context.OnSubmitAction != null)
                {
                    // Passes true only when the response data is true. A null response gives
                    // false.
                    await Context.OnSubmitAction(result?.Data == true);
                }
                else
                {
                    await Context.PageDialogService.DisplayAlertAsync(null, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                }

                // Back navigation happens after either the callback or the alert.
                await Context.NavigationService.GoBackAsync();
            }
            finally
            {
                Context.HideLoading();
            }
        }

        /// <summary>
        /// A period runs from its first day to one tick before the day after its last. For days 5
        /// to 7 at midnight, that is day 5 00:00 to day 7 23:59:59.9999999, formatted by
        /// DateTimeHandler.
        /// </summary>
        private static CustomSchedulePeriods CreatePeriod(DateTime from, DateTime to) => new CustomSchedulePeriods
        {
            FromDate = new DateTimeHandler(from, DateFormat.RFC_3501).Value,
            ToDate = new DateTimeHandler(to.AddDays(1).AddTicks(-1), DateFormat.RFC_3501).Value
        };
    }
}
