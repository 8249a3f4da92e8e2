/*
 * Lets the user pick a trip's calendar range and its start and end times of day, then merges them
 * into real start and end date-times and writes the result back into the navigation parameters
 * object. OnNavigatedTo reads "InputParameters" and sets SetDatesParameters, TripDates and
 * HighSeasons. After that, any change to the range, to either time, or to the range object's own
 * properties raises RealTripDates. OnPropertyChanged then cascades notifications to the duration,
 * high-season and label properties and copies the dates back. Times are picked in a popup, which
 * receives a confirm command that sets one time and bounds the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Prism.Regions.Navigation;
using Prism.Services;
using Syncfusion.SfCalendar.XForms;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using IServiceProvider = System.IServiceProvider;

namespace Dalberex.Modules.Vehicle.ViewModels.Region
{
    using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;
    internal class SetDatesRegionViewModel : RegionViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICultureManager _cultureManager;
        
        private bool _isCancellable;
        private bool _defaultPickerShouldAppear;
        private List<HighSeason> _highSeasons;
        private DateTime _selectedDate = DateTime.Today;
        private TimeSpan _selectedStartTimeSpan;
        private TimeSpan _selectedEndTimeSpan;
        /// <summary>
        /// Calendar selection range; while it is held, its PropertyChanged is subscribed so
        /// in-place edits of its dates also raise RealTripDates.
        /// </summary>
        private SelectionRange _tripDates;
        
        /// <summary>
        /// Created lazily by the matching command properties on first read.
        /// </summary>
        [DisallowNull] private ICommand _openStartTimePickerCommand;
        [DisallowNull] private ICommand _openEndTimePickerCommand;

        public SetDatesParameters SetDatesParameters { get; set; }

        public bool IsCancellable
        {
            get => _isCancellable;
            set => SetProperty(ref _isCancellable, value);
        }

        public bool DefaultPickerShouldAppear
        {
            get => _defaultPickerShouldAppear;
            set => SetProperty(ref _defaultPickerShouldAppear, value);
        }

        public List<HighSeason> HighSeasons
        {
            get => _highSeasons;
            // Raising CurrentHighSeason makes OnPropertyChanged raise the advice, image and
            // activated flag as well.
            set => SetProperty(ref _highSeasons, value, () => RaisePropertyChanged(nameof(CurrentHighSeason)));
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public TimeSpan SelectedStartTimeSpan
        {
            get => _selectedStartTimeSpan;
            // Raising RealTripDates starts the chain in OnPropertyChanged, which also copies the
            // new dates into SetDatesParameters.
            set => SetProperty(ref _selectedStartTimeSpan, value, () =>
            {
                RaisePropertyChanged(nameof(SelectedStartTime));
                RaisePropertyChanged(nameof(RealTripDates));
            });
        }

        public TimeSpan SelectedEndTimeSpan
        {
            get => _selectedEndTimeSpan;
            set => SetProperty(ref _selectedEndTimeSpan, value, () =>
            {
                RaisePropertyChanged(nameof(SelectedEndTime));
                RaisePropertyChanged(nameof(RealTripDates));
            });
        }
        
        public SelectionRange TripDates
        {
            get => _tripDates;
            set
            {
                // The old range is detached only when a different value arrives, so edits to a
                // range no longer shown stop raising RealTripDates here.
                if (_tripDates is not null && !EqualityComparer<SelectionRange>.Default.Equals(_tripDates, value))
                {
                    _tripDates.PropertyChanged -= OnTripDatesPropertyChanged;
                }
                
                // The callback subscribes the new range, so in-place date changes, such as the
                // truncation in OnNavigatedTo, are noticed too.
                SetProperty(ref _tripDates, value, () =>
                {
                    if (value is not null)
                    {
                        value.PropertyChanged += OnTripDatesPropertyChanged;
                    }

                    RaisePropertyChanged(nameof(RealTripDates));
                });
            }
        }

        public string SelectedStartTime => DateTimeHandler.FromTimeSpan(SelectedStartTimeSpan);

        public string SelectedEndTime => DateTimeHandler.FromTimeSpan(SelectedEndTimeSpan);

        /// <summary>
        /// Drops the time part of each calendar date and adds the picked time of day. Example: a
        /// range from day D to day D+2 with 09:00 and 17:30 gives (D 09:00, D+2 17:30). A
        /// single-day range with 18:00 and 08:00 gives null, as does an invalid range.
        /// </summary>
        public (DateTime StartTime, DateTime EndTime)? RealTripDates
        {
            get
            {
                if (!TripDates.IsValid())
                {
                    return default;
                }

                var startTime = TripDates.StartDate.Date.Add(SelectedStartTimeSpan);
                var endTime = TripDates.EndDate.Date.Add(SelectedEndTimeSpan);

                if (startTime > endTime)
                {
                    return default;
                }

                return (startTime, endTime);
            }
        }

        /// <summary>
        /// Null when no season matches; otherwise fills AppResource.highSeasonNotice with the
        /// season's Duration, StartDate and EndDate in that order.
        /// </summary>
        public string? HighSeasonAdvice
        {
            get
            {
                var currentHighSeason = CurrentHighSeason;
                return currentHighSeason is null
                    ? null
                    : string.Format(
                        AppResource.highSeasonNotice,
                        currentHighSeason.Duration,
                        currentHighSeason.StartDate,
                        currentHighSeason.EndDate
                    ).ConvertToCurrentCulture()!;
            }
        }
        
        /// <summary>
        /// Chooses an image name by comparing whole trip days with the season's Duration. Example:
        /// with Duration 7, a trip of 5 days 23 hours has Days 5, giving "profile_rejected"; a trip
        /// of exactly 7 days gives "verify".
        /// </summary>
        public string? HighSeasonConditionImage
        {
            get
            {
                var currentHighSeason = CurrentHighSeason;
                if (currentHighSeason is null)
                {
                    return null;
                }
                
                var tripDuration = TripDuration;
                if (tripDuration is null)
                {
                    return null;
                }

                if (tripDuration.Value.Days < currentHighSeason.Duration)
                {
                    return "profile_rejected";
                }

                if (tripDuration.Value.Days >= currentHighSeason.Duration)
                {
                    return "verify";
                }

                return null;
            }
        }
        
        public bool IsHighSeasonActivated => CurrentHighSeason is not null;

        /// <summary>
        /// Returns the first season, in list order, whose IsActive accepts the real start and end.
        /// It is null when the list is null or empty or the trip dates are not usable.
        /// </summary>
        public HighSeason? CurrentHighSeason
        {
            get
            {
                var highSeasons = HighSeasons;
                if (highSeasons == null || highSeasons.Count == 0)
                {
                    return null;
                }

                var realTripDates = RealTripDates;
                if (realTripDates is null)
                {
                    return null;
                }
                
                return highSeasons.FirstOrDefault(
                    season => season.IsActive(realTripDates.Value.StartTime, realTripDates.Value.EndTime)
                );
            }
        }

        /// <summary>
        /// Example: from D 10:00 to D+1 12:30 the duration is 1 day 2 hours 30 minutes.
        /// </summary>
        public TimeSpan? TripDuration
        {
            get
            {
                var tripDates = RealTripDates;
                if (tripDates is null || tripDates.Value.StartTime > tripDates.Value.EndTime)
                {
                    return default;
                }
                
                return tripDates.Value.EndTime - tripDates.Value.StartTime;
            }
        }

        /// <summary>
        /// Fills the days, hours and minutes of TripDuration into AppResource.fullScheduledLbl; the
        /// example above passes "1", "2" and "30", each through ConvertToCurrentCulture.
        /// </summary>
        public string? ScheduledTime
        {
            get
            {
                var tripDuration = TripDuration;
                if (tripDuration is null)
                {
                    return null;
                }
                
                return string.Format(
                        AppResource.fullScheduledLbl,
                        tripDuration.Value.Days.ToString().ConvertToCurrentCulture(),
                        tripDuration.Value.Hours.ToString().ConvertToCurrentCulture(),
                        tripDuration.Value.Minutes.ToString().ConvertToCurrentCulture()
                    );
            }
        }
        
        /// <summary>
        /// With allowsMultipleExecutions false, a second tap while a popup is opening is ignored;
        /// failures go to ExceptionsHandler with the navigation and dialog services.
        /// </summary>
        public ICommand OpenStartTimePickerCommand =>
            _openStartTimePickerCommand ??= new AsyncCommand(
                async () => await OpenTimePickerPopup(TimePickerTypes.StartTime),
                onException: ex => ExceptionsHandler.Handle(ex, _navigationService, _pageDialogService),
                allowsMultipleExecutions: false
            );
        
        public ICommand OpenEndTimePickerCommand =>
            _openEndTimePickerCommand ??= new AsyncCommand(
                async () => await OpenTimePickerPopup(TimePickerTypes.EndTime),
                onException: ex => ExceptionsHandler.Handle(ex, _navigationService, _pageDialogService),
                allowsMultipleExecutions: false
            );

        public SetDatesRegionViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ICultureManager cultureManager)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _cultureManager = cultureManager;
        }

        /// <summary>
        /// Writes a new SelectionRange holding the full date-times, or null when RealTripDates is
        /// null. SetDatesParameters must already be assigned, because this runs on every
        /// RealTripDates notification.
        /// </summary>
        private void CopyDatesToParameters()
        {
            var tripDates = RealTripDates;
            if (tripDates is not null)
            {
                SetDatesParameters.BookingDatesRange = new SelectionRange
                {
                    StartDate = tripDates.Value.StartTime,
                    EndDate = tripDates.Value.EndTime
                };
            }
            else
            {
                SetDatesParameters.BookingDatesRange = null;
            }
        }

        /// <summary>
        /// The popup gets the current time for the chosen side, the picker type and a confirm
        /// command. The popup invokes that command with the chosen value, which must be a TimeSpan;
        /// any other value is ignored.
        /// </summary>
        private async Task OpenTimePickerPopup(TimePickerTypes pickerType)
        {
            var pickerConfirmCommand = new Command(time =>
            {
                switch (pickerType)
                {
                    case TimePickerTypes.StartTime:
                        if (time is not TimeSpan startTime)
                        {
                            return;
                        }

                        // Setting the start first and then bounding the end between the new start
                        // and the last tick of the day keeps end no earlier than start. Example:
                        // end 08:00 and a new start 10:00 give an end of 10:00.
                        SelectedStartTimeSpan = startTime;
                        SelectedEndTimeSpan = SelectedEndTimeSpan.Clamp(SelectedStartTimeSpan,
                            TimeSpan.FromHours(24).Add(TimeSpan.FromTicks(-1)));
                        break;
                    case TimePickerTypes.EndTime:
                        if (time is not TimeSpan endTime)
                        {
                            return;
                        }

                        SelectedEndTimeSpan = endTime;
                        // The mirror case: start is bounded between midnight and the new end, so a
                        // start of 15:00 with a new end of 12:00 becomes 12:00.
                        SelectedStartTimeSpan = SelectedStartTimeSpan.Clamp(TimeSpan.Zero, SelectedEndTimeSpan);
                        break;
                }
            });

            // An undefined picker type throws InvalidEnumArgumentException here, before any
            // navigation takes place.
            var navigationParameters = new NavigationParameters
            {
                {
                    "PreviousTime", pickerType switch
                    {
                        TimePickerTypes.StartTime => SelectedStartTimeSpan,
                        TimePickerTypes.EndTime => SelectedEndTimeSpan,
                        _ => throw new InvalidEnumArgumentException(nameof(pickerType), (int)pickerType,
                            typeof(TimePickerTypes))
                    }
                },
                { "PickerType", pickerType },
                { "ConfirmCommand", pickerConfirmCommand }
            };

            await _navigationService.NavigateAsync("Vehicle_TimePickerPopup", navigationParameters);
        }

        /// <summary>
        /// Raised for property changes on the current range object, such as its StartDate or
        /// EndDate being set.
        /// </summary>
        private void OnTripDatesPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(RealTripDates));
        }

        public override void OnNavigatedTo(INavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            
            // The default picker is flagged only on iOS, with Arabic as the current language and
            // right-to-left flow direction; all three must hold.
            DefaultPickerShouldAppear = Device.RuntimePlatform == Device.iOS &&
                                       _cultureManager.CurrentLanguage == Language.Arabic &&
                                       Device.FlowDirection == FlowDirection.RightToLeft;

            // Without "InputParameters", only the picker flag is updated; the dates, seasons and
            // parameters object stay as they were.
            if (!navigationContext.Parameters.TryGetValue("InputParameters",
                    out SetDatesParameters setDatesParameters))
            {
                return;
            }

            // Assigned before TripDates because setting TripDates raises RealTripDates, which
            // copies into this object.
            SetDatesParameters = setDatesParameters;
            TripDates = setDatesParameters.BookingDatesRange;
          
            if (TripDates is null)
            {
                SelectedDate = DateTime.Today;
            }
            else
            {
                // The range's dates are cut to midnight in place. Through the subscribed handler,
                // this raises RealTripDates and replaces BookingDatesRange with a new range object
                // holding the merged date-times.
                SelectedDate = TripDates.StartDate.Date;
                TripDates.StartDate = TripDates.StartDate.Date;
                TripDates.EndDate = TripDates.EndDate.Date;
            }

            // Set last so the season match is computed against dates that are already normalised.
            HighSeasons = SetDatesParameters.HighSeasons;
        }

        /// <summary>
        /// Dependency chain: RealTripDates raises TripDuration and CurrentHighSeason and copies the
        /// dates. TripDuration raises the condition image and ScheduledTime. CurrentHighSeason
        /// raises the advice, the image and the activated flag. One time change therefore refreshes
        /// every derived property.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (string.Equals(args.PropertyName, nameof(CurrentHighSeason), StringComparison.Ordinal))
            {
                RaisePropertyChanged(nameof(HighSeasonAdvice));
                RaisePropertyChanged(nameof(HighSeasonConditionImage));
                RaisePropertyChanged(nameof(IsHighSeasonActivated));
            }
            else if (string.Equals(args.PropertyName, nameof(TripDuration), StringComparison.Ordinal))
            {
                RaisePropertyChanged(nameof(HighSeasonConditionImage));
                RaisePropertyChanged(nameof(ScheduledTime));
            }
            else if (string.Equals(args.PropertyName, nameof(RealTripDates), StringComparison.Ordinal))
            {
                RaisePropertyChanged(nameof(TripDuration));
                RaisePropertyChanged(nameof(CurrentHighSeason));
                CopyDatesToParameters();
            }
        }
    }
}
