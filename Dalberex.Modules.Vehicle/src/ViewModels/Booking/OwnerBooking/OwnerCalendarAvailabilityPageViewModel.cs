/*
 * Prepares the list of calendar dates shown for an owner's vehicle, optionally around a booking
 * that is being rejected. OnNavigation reads the navigation parameters and then awaits
 * TrySetVehicleDetailsAndSchedule, which fills VehicleDetails and AddSchedule from StateManager
 * and the vehicle service. LoadData then turns AddSchedule and any rejected-booking range into
 * SelectedDates. The submit and update commands are built lazily, and this instance is passed to
 * their handlers. LoadData dereferences AddSchedule, so it must run after the schedule has been
 * loaded.
 */
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands.OwnerCalendarAvailability;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking
{
    public sealed class OwnerCalendarAvailabilityPageViewModel : PageViewModel
    {
        internal readonly IVehicleService VehicleService;
        private List<DateTime> _selectedDates = new List<DateTime>();
        private MyVehicle _vehicleVehicle;
        private bool _isFirstPublish;

        private string _sourcePage;

        /// <summary>
        /// These are set only when the page is opened from "Booking_RejectionReason". While both
        /// are null, LoadData adds no booking days.
        /// </summary>
        private DateTime? _bookingToBeRejectedStartDate;
        private DateTime? _bookingToBeRejectedEndDate;

        [MaybeNull, DisallowNull] private ICommand _goBackCommand;
        [MaybeNull, DisallowNull] private ICommand _submitAvailabilityCommand;
        [MaybeNull, DisallowNull] private ICommand _updateVehicleAvailabilityCommand;
        /// <summary>
        /// Assigned only from the "OnSubmitAction" parameter of the rejection flow.
        /// </summary>
        internal Func<bool, Task> OnSubmitAction;
        /// <summary>
        /// Reset to false on every navigation to this page.
        /// </summary>
        internal bool ShouldPublish;

        public AddSchedule AddSchedule { get; set; }
        public List<DateTime> SelectedDates
        {
            get => _selectedDates;
            set
            {
                SetProperty(ref _selectedDates, value, nameof(SelectedDates));
            }
        }

        public bool IsFirstPublish
        {
            get => _isFirstPublish;
            set => SetProperty(ref _isFirstPublish, value, nameof(IsFirstPublish));
        }

        public MyVehicle VehicleDetails
        {
            get => _vehicleVehicle;
            set => SetProperty(ref _vehicleVehicle, value, nameof(VehicleDetails));
        }

        public string SourcePage
        {
            get => _sourcePage;
            set => SetProperty(ref _sourcePage, value, nameof(SourcePage));
        }

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so later reads
        /// return the same instance.
        /// </summary>
        public ICommand GoBackCommand => _goBackCommand ?? (_goBackCommand = new NavigationCommandHandler(NavigationService).GoBack());

        public ICommand SubmitAvailabilityCommand => _submitAvailabilityCommand ?? (_submitAvailabilityCommand = new OpenVehicleInsuranceCommandHandler(this).Subscribe());
        public ICommand UpdateVehicleAvailabilityCommand => _updateVehicleAvailabilityCommand ?? (_updateVehicleAvailabilityCommand = new UpdateVehicleAvailabilityCommandHandler(this).Subscribe());

        public OwnerCalendarAvailabilityPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IVehicleService vehicleService
            ) : base(
                navigationService,
                pageDialogService)
        {
            VehicleService = vehicleService;
        }


       
        /// <summary>
        /// For a Custom schedule with periods, every period is expanded into its days and the
        /// combined days are passed to DifferenceBetweenTwoDateTimeList. The rejected booking's
        /// days are then added, and the result is de-duplicated and sorted. For any other schedule,
        /// SelectedDates holds only the booking's days, or is empty when there is no booking range.
        /// </summary>
        private void LoadData()
        {
            List<DateTime> disabledRangeDates = new List<DateTime>();
            if (AddSchedule.ScheduleType == (short)ScheduleType.Custom && AddSchedule.CustomSchedulePeriods != null)
            {
                // ranges is built in the same order as CustomSchedulePeriods, so the loop below
                // can index both lists with i.
                List<SelectionRange> ranges = AddSchedule.CustomSchedulePeriods.Select(range => new SelectionRange(startDate: new DateTimeHandler(range.FromDate).Date, endDate: new DateTimeHandler(range.ToDate).Date)).ToList();

                for (var i = 0; i < AddSchedule.CustomSchedulePeriods.Count; i++)
                    disabledRangeDates.AddRange(DateTimeHandler.RangeToListDateTime(ranges[i].StartDate.Date, ranges[i].EndDate.Date, DateTimeHandler.DaysRangeType.ZeroStart));

                // Overlapping periods produce repeated days. For example, periods 1–3 and 3–5 both
                // contribute the 3rd, which is kept once.
                disabledRangeDates = disabledRangeDates.Distinct().ToList();
            
                List<DateTime> filteredAvailableDates = DateTimeHandler.DifferenceBetweenTwoDateTimeList(disabledRangeDates).ToList();

                // The booking's days are added on top of the filtered list whatever the custom
                // periods contain. Date strips the time of day, so they line up with the period
                // days.
                if (_bookingToBeRejectedStartDate.HasValue && _bookingToBeRejectedEndDate.HasValue)
                    filteredAvailableDates.AddRange(DateTimeHandler.RangeToListDateTime(_bookingToBeRejectedStartDate.Value.Date, _bookingToBeRejectedEndDate.Value.Date));

                // Distinct removes booking days that were already present, and OrderBy sorts the
                // dates in ascending order.
                filteredAvailableDates = filteredAvailableDates.Distinct().OrderBy(date => date).ToList();

                SelectedDates = filteredAvailableDates;
                return;
            }

            // Reached for the Always type, and also for Custom when CustomSchedulePeriods is null.
            List<DateTime> selectedRangeDates = new List<DateTime>();

            if (_bookingToBeRejectedStartDate.HasValue && _bookingToBeRejectedEndDate.HasValue)
                selectedRangeDates.AddRange(DateTimeHandler.RangeToListDateTime(_bookingToBeRejectedStartDate.Value, _bookingToBeRejectedEndDate.Value));
            
            SelectedDates = selectedRangeDates;
        }



        
        /// <summary>
        /// When StateManager holds a "MyVehicle" item, that object is reused and only its Schedule
        /// is refreshed from the service. Otherwise a new MyVehicle is built from the service data.
        /// If the service returns no data, VehicleDetails keeps its previous value.
        /// </summary>
        private async Task TrySetVehicleDetailsAndSchedule(string bookingVehicleCode)
        {
            if (Singleton<StateManager>.Instance.GetItem("MyVehicle") is MyVehicle myVehicle)
            {
                VehicleDetails = myVehicle;

                var result = await VehicleService.GetVehiclesDetails(bookingVehicleCode);
                if (result.Data != null)
                {
                    // This writes into the object held by StateManager, so every other holder of
                    // that reference sees the new schedule.
                    VehicleDetails.Schedule = result.Data!.Schedule;
                    AddSchedule = new AddSchedule
                    {
                        VehicleCode = VehicleDetails.VehicleCode,
                        ScheduleType = VehicleDetails.Schedule?.ScheduleType ?? (short)ScheduleType.Always,
                        CustomSchedulePeriods = VehicleDetails.Schedule?.CustomSchedulePeriods
                    };
                }
            }
            else
            {
                var result = await VehicleService.GetVehiclesDetails(bookingVehicleCode);
                if (result.Data != null)
                {
                    VehicleDetails = new MyVehicle
                    {
                        VehicleCode = result.Data.VehicleCode,
                        Make = result.Data.Make,
                        Model = result.Data.Model,
                        Schedule = result.Data.Schedule
                    };

                    AddSchedule = new AddSchedule()
                    {
                        VehicleCode = VehicleDetails.VehicleCode,
                        ScheduleType = VehicleDetails.Schedule?.ScheduleType ?? (short)ScheduleType.Always,
                        CustomSchedulePeriods = VehicleDetails.Schedule?.CustomSchedulePeriods
                    };
                }
            }
            
            // An "AddSchedule" item in StateManager takes precedence over the schedule just
            // loaded. Otherwise it is rebuilt from VehicleDetails, falling back to Always when no
            // vehicle was loaded or the vehicle has no schedule.
            if(Singleton<StateManager>.Instance.GetItem("AddSchedule") is AddSchedule addSchedule)
            {
                AddSchedule = addSchedule;
            }
            else
            {
                AddSchedule = new AddSchedule
                {
                    VehicleCode = VehicleDetails?.VehicleCode,
                    ScheduleType = VehicleDetails?.Schedule?.ScheduleType ?? (short)ScheduleType.Always,
                    CustomSchedulePeriods = VehicleDetails?.Schedule?.CustomSchedulePeriods
                };
            }
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();
            // Prism's GetValue returns the type's default when the key is absent, so SourcePage is
            // null if no "From" is passed.
            SourcePage = parameters.GetValue<string>("From");

            var vehicleCode = parameters.GetValue<string>("VehicleCode");
            if (SourcePage == "Booking_RejectionReason")
            {
                vehicleCode = parameters.GetValue<string>("VehicleCode");
                OnSubmitAction = parameters.GetValue<Func<bool, Task>>("OnSubmitAction");
                // GetValue<DateTime> returns a non-nullable DateTime, so after this branch both
                // fields have values even if the keys were missing.
                _bookingToBeRejectedStartDate = parameters.GetValue<DateTime>("StartDate");
                _bookingToBeRejectedEndDate = parameters.GetValue<DateTime>("EndDate");
            }

            // Falls back to false when the item is missing or is not a bool.
            IsFirstPublish = (Singleton<StateManager>.Instance.GetItem("isCarFirstPublished") as bool?) ?? false;
            ShouldPublish = false;

            // Must be awaited before LoadData, which needs AddSchedule.
            await TrySetVehicleDetailsAndSchedule(vehicleCode);

            LoadData();

            HideLoading();
        }
    }
}
