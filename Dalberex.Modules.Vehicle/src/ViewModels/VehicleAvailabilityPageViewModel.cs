/*
 * Backs a page where a vehicle's availability schedule is chosen. On navigation it pulls the
 * schedule, the vehicle and a first-publish flag from the shared StateManager, using defaults when
 * an entry is missing. It then picks the schedule type and loads the first custom period into
 * SelectedRange. Changing SelectedIndex rewrites the validatable schedule-type text that
 * ValidateScheduleTypeCommand checks, and assigning either range property sets IsValid back to
 * true. The command properties build a new command object on every read, and
 * SubmitAvailabilityCommand passes this view model to its handler.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Enums.Converters;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Commands;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class VehicleAvailabilityPageViewModel : PageViewModel
    {
        public VehicleAvailabilityPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IVehicleService vehicleService) : base(navigationService, pageDialogService)


        {
            VehicleService = vehicleService;
            VehicleService = vehicleService;

        }





        #region Properties
        public AddSchedule AddSchedule { get; set; }
        public ScheduleType ScheduleType { get; set; }

        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get => _selectedIndex;
            // The callback casts the index to the ScheduleType member with that numeric value and
            // writes its Description text. An index of -1 means nothing is selected and yields an
            // empty string.
            set => this.SetProperty(ref _selectedIndex, value, () =>
             {
                 SelectedScheduleType.Value = value > -1 ? ((ScheduleType)value).AsString(EnumFormat.Description) : string.Empty;
             });
        }

        private bool _isFirstPublish;
        public bool isFirstPublish
        {
            get => _isFirstPublish;
            set => this.SetProperty(ref _isFirstPublish, value);
        }

        private List<DateTime> _weekDays = new();
        private List<DateTime> _weekends;
        private List<DateTime> _allDays;

        private ObservableCollection<SelectionRange> _weekendsRanges = new();
        private ObservableCollection<SelectionRange> _weekdaysRanges = new();
        private ObservableCollection<SelectionRange> _alldaysRanges;
        private ObservableCollection<SelectionRange> _selelectedRanges = new();
        private ObservableCollection<SelectionRange> _userSelelectedRanges = new();

        public ObservableCollection<SelectionRange> SelectedRanges
        {
            get => _selelectedRanges;
            // Storing a new range collection clears any earlier validation failure by setting
            // IsValid back to true.
            set => this.SetProperty(ref _selelectedRanges, value, () =>
            {
                IsValid = true;
            });
        }
        private SelectionRange _selelectedRange;
        public SelectionRange SelectedRange
        {
            get => _selelectedRange;
            // As with SelectedRanges, choosing a range resets IsValid to true.
            set => this.SetProperty(ref _selelectedRange, value, () =>
            {
                IsValid = true;
            });
        }

        public ObservableCollection<SelectionRange> UserSelectedRanges
        {
            get => _userSelelectedRanges;
            set => this.SetProperty(ref _userSelelectedRanges, value);
        }

        private MyVehicle _vehicleVehicle;
        public MyVehicle VehicleDetails
        {
            get => _vehicleVehicle;
            set => this.SetProperty(ref _vehicleVehicle, value);
        }

        private bool isValid = true;
        private ValidatableObject<string> _selectedScheduleType = new ValidatableObject<string>();

        public ValidatableObject<string> SelectedScheduleType
        {
            get => _selectedScheduleType;
            set => SetProperty(ref _selectedScheduleType, value);
        }

        public ObservableCollection<BaseLookup> ScheduleTypes
        {
            get
            {
                // A new list is built on every read. Its codes 0, 1 and 2 match the indexes that
                // OnNavigation lets through to SelectedIndex.
                var list = new ObservableCollection<BaseLookup>
                {
                    new BaseLookup(AppResource.Always, 0.ToString()),
                    new BaseLookup(AppResource.WeekDays, 1.ToString()),
                    new BaseLookup(AppResource.Weekends, 2.ToString()),

                };
                return list;
            }
        }
        public bool IsValid { get => isValid; set => SetProperty(ref isValid, value); }
        public DateTime TodaysDate => DateTime.Today;

        #region  callers
        public IVehicleService VehicleService;
        #endregion


        #endregion

        #region Commands
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand ValidateScheduleTypeCommand => new RequiredValidationCommand<string>(SelectedScheduleType, AppResource.availabiltityTypeIsRequired, AppResource.availabiltityTypeIsRequired);
        public DelegateCommand SubmitAvailabilityCommand => new OpenVehicleInsuranceCommandHandler(this).Subscribe();

        #endregion

        #region Helper
        /// <summary>
        /// Groups Sunday–Thursday dates into one range per week and ignores Fridays and Saturdays.
        /// Each Thursday is added before the range is closed, so it ends the range. Leftover dates
        /// after the last Thursday form one more range. For input running Tuesday through the next
        /// Monday this gives Tue–Thu and Sun–Mon. If nothing is left over, the final range has
        /// DateTime's default value at both ends.
        /// </summary>
        private ObservableCollection<SelectionRange> WeekDayToRange(List<DateTime> dates)
        {
            var collection = new ObservableCollection<SelectionRange>();
            var list = new List<DateTime>();
            for (int i = 0; i < dates.Count; i++)
            {
                if (dates[i].DayOfWeek is >= DayOfWeek.Sunday and <= DayOfWeek.Thursday)
                    list.Add(dates[i]);

                if (dates[i].DayOfWeek == DayOfWeek.Thursday)
                {
                    // FirstOrDefault and LastOrDefault give the earliest and latest collected
                    // dates only because the input is read in order.
                    collection.Add(new SelectionRange(list.FirstOrDefault(), list.LastOrDefault()));

                    list.Clear();
                }
            }
            collection.Add(new SelectionRange(list.FirstOrDefault(), list.LastOrDefault()));
            return collection;
        }
        /// <summary>
        /// Pairs each Friday with the following Saturday and closes a range on every Saturday. No
        /// trailing range is added, so a Friday at the end of the input is dropped. A Saturday at
        /// the start of the input becomes a Sat–Sat range.
        /// </summary>
        private ObservableCollection<SelectionRange> WeekendsToRange(List<DateTime> dates)
        {
            var collection = new ObservableCollection<SelectionRange>();
            var list = new List<DateTime>();

            for (int i = 0; i < dates.Count; i++)
            {
                if (dates[i].DayOfWeek == DayOfWeek.Friday
                    ||
                    dates[i].DayOfWeek == DayOfWeek.Saturday
                )
                    list.Add(dates[i]);

                if (dates[i].DayOfWeek == DayOfWeek.Saturday)
                {
                    collection.Add(new SelectionRange(list.FirstOrDefault(), list.LastOrDefault()));
                    list.Clear();
                }
            }
            return collection;
        }

        /// <summary>
        /// AddSchedule must already be set, which OnNavigation does first. UserSelectedRanges is
        /// replaced with an empty collection on each call. The stored period dates are parsed
        /// through DateTimeHandler with the HijriNormal format into plain DateTime values.
        /// </summary>
        private void LoadData()
        {
            UserSelectedRanges = new ObservableCollection<SelectionRange>();

            // Only the first custom period is shown. An empty list leaves the range unset.
            if (AddSchedule.CustomSchedulePeriods != null && AddSchedule.CustomSchedulePeriods.Any())
                SelectedRange = new SelectionRange(new DateTimeHandler(AddSchedule.CustomSchedulePeriods[0].FromDate, DateFormat.HijriNormal).Date, new DateTimeHandler(AddSchedule.CustomSchedulePeriods[0].ToDate, DateFormat.HijriNormal).Date);


        }

        #endregion


        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            // Entries are read with 'as', so a missing or wrongly typed item gives false or a new
            // object instead of throwing.
            isFirstPublish = StateManager.Instance.GetItem("isCarFirstPublished") as bool? ?? false;

            AddSchedule = StateManager.Instance.GetItem("AddSchedule") as AddSchedule ?? new AddSchedule();
            VehicleDetails = StateManager.Instance.GetItem("MyVehicle") as MyVehicle ?? new MyVehicle();
            // A stored type above 2 falls back to 0, so a stored 5 selects index 0. A stored -1
            // passes through and clears the schedule-type text.
            SelectedIndex = AddSchedule.ScheduleType <= 2 ? AddSchedule.ScheduleType : 0;

            // This runs after AddSchedule is assigned, because LoadData reads its custom periods.
            LoadData();

            HideLoading();
            // All the work is synchronous, so an already completed task is returned.
            return Task.FromResult(0);

        }
    }
}
