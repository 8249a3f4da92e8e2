/*
 * Drives the page where a driver picks the start and end dates and times for renting a vehicle, or
 * for extending or modifying an existing booking or trip. InitializeAsync loads configuration
 * limits, the owner's trip preferences and schedule, the driver's existing bookings, the license
 * expiry and the high seasons into reactive properties. The constructor wires pipelines that turn
 * these into blocked ranges, calendar blackout dates, minimum and maximum durations and advice
 * texts. OnNavigatedTo proposes the first free window. The user's calendar and time picker choices
 * then flow into SelectedStartDateTime and SelectedEndDateTime, which feed validation and the
 * high-season and blocked-hours checks. Submitting validates the range, may show a referral reward
 * prompt, and navigates to the booking review with the chosen dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Comparers;
using Core.FE.XAM.Validations;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Validations.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using SelectionRange = Core.FE.XAM.Utilities.SelectionRange;
using BaseLicense = Dalberex.Modules.Vehicle.Models.BaseVehicle.BaseLicense;
using BaseTrip = Dalberex.Modules.Vehicle.Models.Trips.BaseTrip;
using CommonBaseBooking = Dalberex.Common.Models.Booking.BaseBooking;
using CommonResource = Dalberex.Common.Resources.AppResource;
using CoreResource = Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    using License = Dalberex.Modules.Vehicle.Models.MyVehicle.License;
    /// <summary>
    /// Page view model for choosing a booking or extension period. Almost all derived state is
    /// built in the constructor as ReactiveUI pipelines bound to ObservableAsProperty members, so
    /// setting any Reactive input recomputes everything that depends on it. Every pipeline is
    /// disposed through Disposal.
    /// </summary>
    public sealed class BookingAvailabilityPageViewModel : ReactivePageViewModel
    {
        #region Constants
        
        /// <summary>
        /// One day. It is the floor under the non-extension minimum durations computed below. The
        /// extension paths return the configured extension minimum without this floor.
        /// </summary>
        private static readonly TimeSpan _absoluteMinimumTripDuration = TimeSpan.FromDays(AbsoluteMinimumTripDays);
        /// <summary>
        /// A trip that touches a high season must last at least MinimumHighSeasonDays, the value
        /// shown in the advice text.
        /// </summary>
        private static readonly TimeSpan _minimumHighSeasonDuration = TimeSpan.FromDays(MinimumHighSeasonDays);
        private static readonly TimeSpan _minimumExtensionDuration = TimeSpan.FromDays(MinimumExtensionDays);
        /// <summary>
        /// Horizon for the generated weekly schedule ranges: 365 days from today. The weekly range
        /// that reaches this horizon is stretched to DateTime.MaxValue, so everything beyond it
        /// stays blocked.
        /// </summary>
        private static readonly TimeSpan _coveredInterval = TimeSpan.FromDays(CoveredNumberOfDays);
        /// <summary>
        /// Five minutes. It is the margin that keeps the default times inside a day (00:05 and
        /// 23:55), the step for sliding the proposed window in GetFirstNonBlockedRange, the
        /// rounding step for proposed times, and the inset used when testing whether a whole day is
        /// blocked.
        /// </summary>
        private static readonly TimeSpan _minimumTripInterval = new TimeSpan(0, 5, 0);
        private const int CoveredNumberOfDays = 365;
        private const int AbsoluteMinimumTripDays = 1;
        private const int MinimumExtensionDays = 1;
        internal const int MinimumHighSeasonDays = 5;
        
        #endregion

        #region Services
        
        private readonly IPageDialogService _pageDialogService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ILookups _lookups;
        private readonly IBookingService _bookingService;
        private readonly IPaymentService _paymentService;
        
        #endregion

        #region Lifecycle Helper Properties
        /// <summary>
        /// True when either BookingToBeExtended or TripToBeExtended is set. It switches the minimum
        /// duration to the extension rule, drops the current-time block, fixes the start time and
        /// changes where OnNavigatedTo starts its search.
        /// </summary>
        [ObservableAsProperty] public bool IsExtension { get; }
        /// <summary>
        /// Derived from the extended entity's range compared with DateTime.Now, and null for new
        /// bookings. It is re-evaluated only when that range changes, not as time passes.
        /// </summary>
        [ObservableAsProperty] public ModifyReservationMode? ModifyReservationMode { get; }
        #endregion

        #region TripPreferences Properties

        /// <summary>
        /// Limits read from app configuration in InitializeAsync. A ConfigurationMaxTripDuration of
        /// zero or TimeSpan.MaxValue means no configured maximum.
        /// </summary>
        [Reactive] public TimeSpan ConfigurationMinTripDuration { get; set; }
        [Reactive] public TimeSpan ConfigurationAdvanceNoticeDuration { get; set; }
        [Reactive] public TimeSpan ConfigurationMaxTripDuration { get; set; }
        [Reactive] public TimeSpan ConfigurationMinTripExtensionDuration { get; set; }

        /// <summary>
        /// Owner's trip preferences, set by SetTripPreferencesProperties. UserMaxTripDuration
        /// becomes TimeSpan.MaxValue when the owner set no maximum.
        /// </summary>
        [Reactive] public TimeSpan UserMinTripDuration { get; set; }
        [Reactive] public TimeSpan? UserMaxTripDuration { get; set; }
        /// <summary>
        /// The smaller of the owner and configuration maximums, or null when neither limits the
        /// trip.
        /// </summary>
        [ObservableAsProperty] public TimeSpan? EffectiveMaxTripDuration { get; }

        /// <summary>
        /// Owner's rental limit, when set. It is consulted only when the short-trip bonus is
        /// enabled; the lower of it and ShortTripDuration then replaces the usual minimum.
        /// </summary>
        [Reactive] public TimeSpan? UserLimitRentalDuration { get; set; }

        [Reactive] public TimeSpan UserAdvanceNoticeDuration { get; set; }
        /// <summary>
        /// The larger of the configuration and owner advance notice. It drives
        /// CurrentTimeBlockedRange and AdvanceNoticeMessage.
        /// </summary>
        [ObservableAsProperty] public TimeSpan EffectiveAdvanceNoticeDuration { get; }

        [Reactive] public TimeSpan ShortTripDuration { get; set; }
        [Reactive] public bool IsShortTipBonusEnabled { get; set; }

        /// <summary>
        /// Daily window in which a trip should neither start nor end. UserSelectedBlockedTimeLimit
        /// is non-null only when both ends are set. A start later than the end means the window
        /// crosses midnight.
        /// </summary>
        [Reactive] public TimeSpan? UserBlockedStartTime { get; set; }
        [Reactive] public TimeSpan? UserBlockedEndTime { get; set; }
        [ObservableAsProperty] public (TimeSpan, TimeSpan)? UserSelectedBlockedTimeLimit { get; }
        #endregion

        #region Blocked Ranges Properties

        /// <summary>
        /// Blocked ranges by source, combined in AllBlockedRanges. Any of these may be null and is
        /// then skipped.
        /// </summary>
        [Reactive] public SelectionRange[] OwnerScheduleBlockedRanges { get; set; }
        [Reactive] public SelectionRange[] OwnerBookingsBlockedRanges { get; set; }
        [Reactive] public SelectionRange[] DriverBookingsBlockedRanges { get; set; }
        /// <summary>
        /// Ranges of all the driver's pending bookings, on any vehicle. They are used only to
        /// compute PendingBookingsBlockedRanges against
        /// MaximumNumberOfPendingRequestsForDriverAtATime.
        /// </summary>
        [Reactive] public SelectionRange[] PendingBookingsRanges { get; set; }
        [Reactive] public int MaximumNumberOfPendingRequestsForDriverAtATime { get; set; }
        [ObservableAsProperty] public SelectionRange[] PendingBookingsBlockedRanges { get; }
        /// <summary>
        /// Both are set from configuration before LicenseBlockedRange is computed.
        /// GetMaxDateFromLicense reads them with the null-forgiving operator.
        /// </summary>
        [Reactive] public TimeSpan? DurationToBlockBookingBeforeVehicleLicenseExpiry { get; set; }
        [Reactive] public TimeSpan? GraceDurationAfterVehicleLicenseExpiry { get; set; }
        [Reactive] public SelectionRange LicenseBlockedRange { get; set; }
        /// <summary>
        /// For extensions, everything from DateTime.MinValue up to the end of the entity being
        /// extended, so the new period can only follow it.
        /// </summary>
        [ObservableAsProperty] public SelectionRange EntityToBeExtendedBlockedRange { get; }
        /// <summary>
        /// Everything before now plus the effective advance notice; null during an extension.
        /// </summary>
        [ObservableAsProperty] public SelectionRange CurrentTimeBlockedRange { get; }
        /// <summary>
        /// Union of every source above, with gaps too short for a minimum trip merged away. It
        /// drives MinDate, MaxDate, BlackoutDates and the first proposed window.
        /// </summary>
        [ObservableAsProperty] public SelectionRange[] AllBlockedRanges { get; }
        #endregion

        #region Calculations Properties
        [ObservableAsProperty] public DateTime? EntityToBeExtendedFrom { get; }
        [ObservableAsProperty] public DateTime? EntityToBeExtendedTo { get; }
        [ObservableAsProperty] public TimeSpan? EntityToBeExtendedDuration { get; }

        /// <summary>
        /// MinDate is the earliest EndDate and MaxDate the latest StartDate among AllBlockedRanges.
        /// With no ranges they are DateTime.MinValue and DateTime.MaxValue. Together they bound the
        /// loop that builds BlackoutDates.
        /// </summary>
        [ObservableAsProperty] public DateTime MinDate { get; }
        [ObservableAsProperty] public DateTime MaxDate { get; }
        /// <summary>
        /// True only on iOS when both the current culture and the app flow direction are right to
        /// left.
        /// </summary>
        public bool DefaultPickerShouldAppear => Device.RuntimePlatform == "iOS" && CultureManager.CurrentCulture.TextInfo.IsRightToLeft && Device.FlowDirection == FlowDirection.RightToLeft;
        [ObservableAsProperty] public bool IsStartTimeChangeable { get; }
        [Reactive] public TimeSpan SelectedStartTimeSpan { get; set; }
        [ObservableAsProperty] public string SelectedStartTime { get; }
        [Reactive] public TimeSpan SelectedEndTimeSpan { get; set; }
        [ObservableAsProperty] public string SelectedEndTime { get; }
        /// <summary>
        /// Calendar selection holding dates only. The times of day come from SelectedStartTimeSpan
        /// and SelectedEndTimeSpan.
        /// </summary>
        [Reactive] public Syncfusion.SfCalendar.XForms.SelectionRange SelectedTripDates { get; set; }
        /// <summary>
        /// The selected date combined with the selected time, null until a date exists. For
        /// extensions the start date comes from EntityToBeExtendedTo rather than the calendar.
        /// </summary>
        [ObservableAsProperty] public DateTime? SelectedStartDateTime { get; }
        [ObservableAsProperty] public DateTime? SelectedEndDateTime { get; }
        /// <summary>
        /// End minus start, clamped at zero, and zero while either end is missing.
        /// </summary>
        [ObservableAsProperty] public TimeSpan TripDuration { get; }
        [Reactive] public HighSeason[] HighSeasons { get; set; }
        [ObservableAsProperty] public HighSeason CurrentSeason { get; }
        /// <summary>
        /// Minimum duration without the high-season rule, so it does not depend on the selected
        /// dates. It is used to merge close blocked ranges and to size the first proposed window.
        /// EffectiveMinTripDuration adds the high-season rule and is the value passed to
        /// validation.
        /// </summary>
        [ObservableAsProperty] public TimeSpan FixedEffectiveMinTripDuration { get; }
        [ObservableAsProperty] public TimeSpan EffectiveMinTripDuration { get; }

        /// <summary>
        /// Vehicle received in navigation. It must be set before ShowReferralPopupIfNeeded runs,
        /// because that method reads it without a null check.
        /// </summary>
        [Reactive] public BrowseVehicleDetails VehicleDetails { get; private set; }
        /// <summary>
        /// Entities received as BookingToBeModified or TripToBeModified; InitializeAsync sets only
        /// one of them, preferring the trip. Their runtime type decides how
        /// GetFromAndToDatesFromToBeExtendedEntity reads the range.
        /// </summary>
        [Reactive] public object BookingToBeExtended { get; private set; }
        [Reactive] public object TripToBeExtended { get; private set; }
        /// <summary>
        /// Whole calendar days that a single blocked range covers from 00:05 to 23:55.
        /// </summary>
        [ObservableAsProperty] public List<DateTime> BlackoutDates { get; }
        [ObservableAsProperty] public string AdvanceNoticeMessage { get; }
        [ObservableAsProperty] public string MinMaxMessage { get; }
        [ObservableAsProperty] public string ScheduledDurationMessage { get; }
        /// <summary>
        /// None when the selection meets no high season. Rejected when the trip is shorter than the
        /// season's Duration in days, Verified otherwise. Rejected disables submitting.
        /// </summary>
        [ObservableAsProperty] public HighSeasonState HighSeasonState { get; }
        [ObservableAsProperty] public bool IsIntersectedWithHighSeason { get; }
        [ObservableAsProperty] public bool IsHighSeasonActivated { get; }
        [ObservableAsProperty] public string HighSeasonConditionImage { get; }
        [ObservableAsProperty] public string HighSeasonAdvice { get; }
        /// <summary>
        /// The same three states for the daily blocked hours; Rejected disables submitting.
        /// </summary>
        [ObservableAsProperty] public BlockTimesState BlockTimesState { get; }
        [ObservableAsProperty] public bool IsBlockTimeLimitActivated { get; }
        [ObservableAsProperty] public string TimeLimitConditionImage { get; }
        [ObservableAsProperty] public string BlockTimeLimitAdvice { get; }
        #endregion

        #region Validation Properties

        /// <summary>
        /// Receives the selected range whenever both ends are set and ordered, otherwise null. It
        /// is validated on submit.
        /// </summary>
        [Reactive] public ValidatableObject<Syncfusion.SfCalendar.XForms.SelectionRange> TripRangeValidatableObject { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// Built anew on every read from the current property values, so validation sees the latest
        /// durations, blocked ranges and season rather than those present at construction.
        /// </summary>
        public ICommand ValidateRangeCommand => new BookingValidationCommand(TripRangeValidatableObject,
                                                                             true,
                                                                             IsExtension,
                                                                             EffectiveAdvanceNoticeDuration,
                                                                             EffectiveMinTripDuration,
                                                                             EffectiveMaxTripDuration,
                                                                             VehicleDetails?.OwnerName,
                                                                             MaximumNumberOfPendingRequestsForDriverAtATime,
                                                                             EntityToBeExtendedFrom,
                                                                             EntityToBeExtendedTo,
                                                                             OwnerScheduleBlockedRanges,
                                                                             OwnerBookingsBlockedRanges,
                                                                             DriverBookingsBlockedRanges,
                                                                             PendingBookingsBlockedRanges,
                                                                             LicenseBlockedRange,
                                                                             EntityToBeExtendedBlockedRange,
                                                                             CurrentTimeBlockedRange,
                                                                             CurrentSeason);
        
        public ReactiveCommand<Unit, Unit> ResetCommand { get; }
        
        public ReactiveCommand<Unit, Unit> StartTimePickerUnfocusedCommand { get; }
        
        public ReactiveCommand<Unit, Unit> EndTimePickerUnfocusedCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenStartTimePickerCommand { get; }
        
        public ReactiveCommand<Unit, Unit> OpenEndTimePickerCommand { get; }

        public ReactiveCommand<Unit, Unit> SubmitBookingAvailabilityCommand { get; }
        #endregion

        #region Constructor

        public BookingAvailabilityPageViewModel(INavigationService navigationService,
                                                ICultureManager cultureManager,
                                                IPageDialogService pageDialogService,
                                                IConfigurationsManager configurationsManager,
                                                ILookups lookups,
                                                IPaymentService paymentService,
                                                IBookingService bookingService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _configurationsManager = configurationsManager;
            _lookups = lookups;
            _paymentService = paymentService;
            _bookingService = bookingService;

            // Created before the pipelines because the subscription that pushes the trip range
            // into it runs immediately on subscribe and reads its Value.
            TripRangeValidatableObject = new ValidatableObject<Syncfusion.SfCalendar.XForms.SelectionRange>();
            // Default times are 00:05 and 23:55, five minutes inside the day, matching the inset
            // used for blackout days. ResetDates restores the same values.
            SelectedStartTimeSpan = TimeSpan.Zero.Add(_minimumTripInterval);
            SelectedEndTimeSpan = TimeSpan.FromHours(24).Subtract(_minimumTripInterval);
            SelectedTripDates = null;

            // Shared source for the extended entity's range. A booking takes precedence over a
            // trip; with neither set, or when GetFromAndToDatesFromToBeExtendedEntity does not
            // recognise the entity's type, the range is null.
            var entityToBeExtendedRange = this.WhenAnyValue(vm => vm.BookingToBeExtended, vm => vm.TripToBeExtended)
                                              .Select(changed => changed.Item1 != null
                                                                     ? GetFromAndToDatesFromToBeExtendedEntity(changed.Item1)
                                                                     : changed.Item2 != null
                                                                         ? GetFromAndToDatesFromToBeExtendedEntity(changed.Item2)
                                                                         : null);

            entityToBeExtendedRange.Select(extensionRange => extensionRange?.StartDate)
                                   .ToPropertyEx(this, vm => vm.EntityToBeExtendedFrom)
                                   .DisposeWith(Disposal);

            entityToBeExtendedRange.Select(extensionRange => extensionRange?.EndDate)
                                   .ToPropertyEx(this, vm => vm.EntityToBeExtendedTo)
                                   .DisposeWith(Disposal);

            // Classifies the extended entity against the clock. Example: with a range from day 5
            // to day 10 and now on day 7, the start has passed but the end has not, giving
            // AfterPickup. Now on day 4 gives BeforePickup, and day 11 gives AfterDropOff. With no
            // range the mode is null.
            this.WhenAnyValue(vm => vm.EntityToBeExtendedFrom, vm => vm.EntityToBeExtendedTo)
                .Select(changed =>
                        {
                            if (changed.Item1.HasValue && DateTime.Now < changed.Item1.Value)
                            {
                                return Enums.ModifyReservationMode.BeforePickup;
                            }

                            if (changed.Item2.HasValue && DateTime.Now < changed.Item2.Value)
                            {
                                return Enums.ModifyReservationMode.AfterPickup;
                            }

                            if (changed.Item2.HasValue && DateTime.Now >= changed.Item2.Value)
                            {
                                return Enums.ModifyReservationMode.AfterDropOff;
                            }

                            return (Enums.ModifyReservationMode?)null;
                        })
                .ToPropertyEx(this, vm => vm.ModifyReservationMode, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.BookingToBeExtended, vm => vm.TripToBeExtended)
                .Select(changed => changed.Item1 != null || changed.Item2 != null)
                .ToPropertyEx(this, vm => vm.IsExtension, initialValue: false)
                .DisposeWith(Disposal);

            // Extensions keep the start fixed, so the start picker is disabled through
            // canOpenStartTimePicker.
            this.WhenAnyValue(vm => vm.IsExtension)
                .Select(isExtension => !isExtension)
                .ToPropertyEx(this, vm => vm.IsStartTimeChangeable, initialValue: true)
                .DisposeWith(Disposal);

            // Pairs the two blocked times only when both are present. A single set value leaves
            // the daily check off.
            this.WhenAnyValue(vm => vm.UserBlockedStartTime, vm => vm.UserBlockedEndTime)
                .Select(changed => changed.Item1.HasValue && changed.Item2.HasValue
                                       ? (changed.Item1.Value, changed.Item2.Value)
                                       : ((TimeSpan, TimeSpan)?)null)
                .ToPropertyEx(this, vm => vm.UserSelectedBlockedTimeLimit, initialValue: null)
                .DisposeWith(Disposal);

            // Minimum without the high-season rule. An extension uses the configured extension
            // minimum alone. With the short-trip bonus and an owner rental limit, it is the lower
            // of the short-trip bound and the limit, floored at one day. Otherwise it is the
            // largest of configuration, owner and one day. Example: bonus on, short trip 3 days,
            // limit 2 days gives 2 days; bonus off, configuration 1 day, owner 3 days gives 3
            // days.
            this.WhenAnyValue(vm => vm.ConfigurationMinTripDuration,
                              vm => vm.UserMinTripDuration,
                              vm => vm.ConfigurationMinTripExtensionDuration,
                              vm => vm.UserLimitRentalDuration,
                              vm => vm.IsShortTipBonusEnabled,
                              vm => vm.ShortTripDuration,
                              vm => vm.IsExtension,
                              (configurationMinTripDuration,
                               userMinTripDuration,
                               configurationMinTripExtensionDuration,
                               userLimitRentalDuration,
                               isShortTipBonusEnabled,
                               shortTripDuration,
                               isExtension) => (configurationMinTripDuration,
                                                userMinTripDuration,
                                                configurationMinTripExtensionDuration,
                                                userLimitRentalDuration,
                                                isShortTipBonusEnabled,
                                                shortTripDuration,
                                                isExtension))
                .Select(changed =>
                        {
                            if (changed.isExtension)
                            {
                                return changed.configurationMinTripExtensionDuration;
                            }

                            if (changed.isShortTipBonusEnabled && changed.userLimitRentalDuration.HasValue)
                            {
                                return new[]
                                       {
                                           new[] { changed.shortTripDuration, changed.userLimitRentalDuration.Value }.Min(),
                                           _absoluteMinimumTripDuration
                                       }.Max();
                            }

                            return new[] { changed.configurationMinTripDuration, changed.userMinTripDuration, _absoluteMinimumTripDuration }.Max();
                        })
                .ToPropertyEx(this, vm => vm.FixedEffectiveMinTripDuration, initialValue: _absoluteMinimumTripDuration)
                .DisposeWith(Disposal);

            // For an extension, blocks everything up to the entity's end, or up to its start when
            // no end is known. It is null when the entity has neither.
            this.WhenAnyValue(vm => vm.EntityToBeExtendedFrom, vm => vm.EntityToBeExtendedTo)
                .Select(changed =>
                        {
                            if (!changed.Item1.HasValue && !changed.Item2.HasValue)
                            {
                                return null;
                            }

                            return changed.Item2.HasValue
                                       ? new SelectionRange(DateTime.MinValue, changed.Item2.Value)
                                       : new SelectionRange(DateTime.MinValue, changed.Item1.Value);
                        })
                .ToPropertyEx(this, vm => vm.EntityToBeExtendedBlockedRange, initialValue: null)
                .DisposeWith(Disposal);

            // Finds the times already covered by at least the allowed number of pending requests.
            // Every start and end becomes a boundary, and each slice between neighbouring
            // boundaries is blocked when that many pending ranges contain it. Example with a limit
            // of 2 and pending ranges day 1 to 5 and day 3 to 8: the boundaries are 1, 3, 5 and 8,
            // and only the slice 3 to 5 lies in both, so [3–5] is returned.
            this.WhenAnyValue(vm => vm.PendingBookingsRanges, vm => vm.MaximumNumberOfPendingRequestsForDriverAtATime)
                .Select(changed =>
                        {
                            var (pendingBookingsRanges, maximumNumberOfPendingRequests) = changed;
                            // With fewer pending requests than the limit the count can never reach
                            // it, so nothing is blocked.
                            if (pendingBookingsRanges == null || pendingBookingsRanges.Length < maximumNumberOfPendingRequests)
                            {
                                return null;
                            }

                            var blockedRanges = new List<SelectionRange>();
                            var orderedDates = pendingBookingsRanges.SelectMany(pendingBookingRange => new[] { pendingBookingRange.StartDate, pendingBookingRange.EndDate })
                                                                    .OrderBy(dateTime => dateTime)
                                                                    .Distinct()
                                                                    .ToArray();
                            for (var index = 1; index < orderedDates.Length; index++)
                            {
                                var rangeToCheck = new SelectionRange(orderedDates[index - 1], orderedDates[index]);
                                var numOfContainingRanges = pendingBookingsRanges.Count(pendingBookingRange => pendingBookingRange.Contains(rangeToCheck));
                                if (numOfContainingRanges < maximumNumberOfPendingRequests)
                                {
                                    continue;
                                }

                                var lastBlockedRange = blockedRanges.LastOrDefault();
                                // Slices are visited in time order, so a slice that starts where
                                // the last blocked range ends extends that range instead of adding
                                // a new entry.
                                if (lastBlockedRange != null && lastBlockedRange.EndDate == rangeToCheck.StartDate)
                                {
                                    blockedRanges[blockedRanges.Count - 1] = new SelectionRange(lastBlockedRange.StartDate, rangeToCheck.EndDate);
                                }
                                else
                                {
                                    blockedRanges.Add(rangeToCheck);
                                }
                            }

                            return blockedRanges.ToArray();
                        })
                .ToPropertyEx(this, vm => vm.PendingBookingsBlockedRanges, initialValue: null)
                .DisposeWith(Disposal);

            // Zero and TimeSpan.MaxValue from configuration both mean no limit. Example: owner 10
            // days and configuration 30 days gives 10. An owner TimeSpan.MaxValue with 30
            // configured gives 30. No owner value and a configuration of 0 gives null.
            this.WhenAnyValue(vm => vm.ConfigurationMaxTripDuration, vm => vm.UserMaxTripDuration)
                .Select(changed =>
                        {
                            var configurationMaxTripDuration = changed.Item1 == TimeSpan.Zero || changed.Item1 == TimeSpan.MaxValue
                                                                   ? (TimeSpan?)null
                                                                   : changed.Item1;
                            if (changed.Item2.HasValue && configurationMaxTripDuration.HasValue)
                            {
                                return changed.Item2.Value.Min(configurationMaxTripDuration.Value);
                            }

                            if (changed.Item2.HasValue)
                            {
                                return changed.Item2.Value;
                            }

                            return configurationMaxTripDuration;
                        })
                .ToPropertyEx(this, vm => vm.EffectiveMaxTripDuration, initialValue: null)
                .DisposeWith(Disposal);

            // Example: configuration 1 day and owner 2 days gives 2 days.
            this.WhenAnyValue(vm => vm.ConfigurationAdvanceNoticeDuration, vm => vm.UserAdvanceNoticeDuration)
                .Select(changed => changed.Item1.Max(changed.Item2))
                .ToPropertyEx(this, vm => vm.EffectiveAdvanceNoticeDuration, initialValue: TimeSpan.Zero)
                .DisposeWith(Disposal);

            // Re-emits every minute with the current local time, so the block of now plus advance
            // notice keeps moving forward. Example: at 10:00 with one day of notice, everything
            // until 10:00 the next day is blocked. StartWith supplies a value at once instead of
            // after the first minute.
            ObservableEx.CombineLatest(Observable.Interval(TimeSpan.FromMinutes(1))
                                                 .Timestamp()
                                                 .Select(timestamped => timestamped.Timestamp.LocalDateTime)
                                                 .StartWith(DateTime.Now),
                                       this.WhenAnyValue(vm => vm.EffectiveAdvanceNoticeDuration),
                                       this.WhenAnyValue(vm => vm.IsExtension))
                        .Select(changed => changed.Item3
                                               ? null
                                               : new SelectionRange(DateTime.MinValue, changed.Item1 + changed.Item2))
                        .ToPropertyEx(this, vm => vm.CurrentTimeBlockedRange, initialValue: null)
                        .DisposeWith(Disposal);

            // Gathers every non-null source and adds the current-time block only for new bookings.
            // It then unions overlapping ranges and merges ranges whose gap is shorter than the
            // fixed minimum trip, since no trip of that length fits in such a gap.
            this.WhenAnyValue(vm => vm.OwnerScheduleBlockedRanges,
                              vm => vm.OwnerBookingsBlockedRanges,
                              vm => vm.DriverBookingsBlockedRanges,
                              vm => vm.PendingBookingsBlockedRanges,
                              vm => vm.LicenseBlockedRange,
                              vm => vm.EntityToBeExtendedBlockedRange,
                              vm => vm.CurrentTimeBlockedRange,
                              vm => vm.IsExtension,
                              vm => vm.FixedEffectiveMinTripDuration,
                              (ownerScheduleBlockedRanges,
                               ownerBookingsBlockedRanges,
                               driverBookingsBlockedRanges,
                               pendingBookingsBlockedRanges,
                               licenseBlockedRange,
                               entityToBeExtendedBlockedRange,
                               currentTimeBlockedRange,
                               isExtension,
                               fixedEffectiveMinTripDuration) => (ownerScheduleBlockedRanges,
                                                                  ownerBookingsBlockedRanges,
                                                                  driverBookingsBlockedRanges,
                                                                  pendingBookingsBlockedRanges,
                                                                  licenseBlockedRange,
                                                                  entityToBeExtendedBlockedRange,
                                                                  currentTimeBlockedRange,
                                                                  isExtension,
                                                                  fixedEffectiveMinTripDuration))
                .Select(changed =>
                        {
                            var blockedRanges = new List<SelectionRange>();
                            if (changed.ownerScheduleBlockedRanges != null)
                            {
                                blockedRanges.AddRange(changed.ownerScheduleBlockedRanges);
                            }

                            if (changed.ownerBookingsBlockedRanges != null)
                            {
                                blockedRanges.AddRange(changed.ownerBookingsBlockedRanges);
                            }

                            if (changed.driverBookingsBlockedRanges != null)
                            {
                                blockedRanges.AddRange(changed.driverBookingsBlockedRanges);
                            }

                            if (changed.pendingBookingsBlockedRanges != null)
                            {
                                blockedRanges.AddRange(changed.pendingBookingsBlockedRanges);
                            }

                            if (changed.licenseBlockedRange != null)
                            {
                                blockedRanges.Add(changed.licenseBlockedRange);
                            }

                            if (changed.entityToBeExtendedBlockedRange != null)
                            {
                                blockedRanges.Add(changed.entityToBeExtendedBlockedRange);
                            }

                            if (!changed.isExtension && changed.currentTimeBlockedRange != null)
                            {
                                blockedRanges.Add(changed.currentTimeBlockedRange);
                            }

                            blockedRanges = DateTimeHandler.UnionSelectionRanges(blockedRanges).ToList();
                            ModifyTooCloseRanges(blockedRanges, changed.fixedEffectiveMinTripDuration);
                            return blockedRanges.ToArray();
                        })
                .ToPropertyEx(this, vm => vm.AllBlockedRanges, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.AllBlockedRanges)
                .Select(allBlockedRanges => allBlockedRanges != null && allBlockedRanges.Length != 0
                                                ? allBlockedRanges.Min(range => range.EndDate)
                                                : DateTime.MinValue)
                .ToPropertyEx(this, vm => vm.MinDate, initialValue: DateTime.MinValue)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.AllBlockedRanges)
                .Select(allBlockedRanges => allBlockedRanges != null && allBlockedRanges.Length != 0
                                                ? allBlockedRanges.Max(range => range.StartDate)
                                                : DateTime.MaxValue)
                .ToPropertyEx(this, vm => vm.MaxDate, initialValue: DateTime.MaxValue)
                .DisposeWith(Disposal);

            // Marks a day when one blocked range covers it from 00:05 to 23:55, so days with only
            // a partial block stay selectable. Example: a range from day 5 00:00 to day 8 00:00
            // marks days 5, 6 and 7 but not day 8, when these lie inside the MinDate to MaxDate
            // walk.
            this.WhenAnyValue(vm => vm.AllBlockedRanges, vm => vm.MinDate, vm => vm.MaxDate)
                .Select(changed =>
                        {
                            var (allBlockedRanges, minDate, maxDate) = changed;
                            // The sentinels mean there is no finite span to walk, which also keeps
                            // the loop from stepping across the whole DateTime range.
                            if (minDate == DateTime.MinValue || maxDate == DateTime.MaxValue)
                            {
                                return new List<DateTime>();
                            }

                            if (allBlockedRanges == null || allBlockedRanges.Length == 0)
                            {
                                return new List<DateTime>();
                            }

                            var dates = new List<DateTime>();
                            for (var date = minDate.Date; date < maxDate; date = date.AddDays(1))
                            {
                                var toBeIntersected = new SelectionRange(date.Add(_minimumTripInterval),
                                                                         date.AddDays(1).Subtract(_minimumTripInterval));
                                if (allBlockedRanges.Any(range => range.Contains(toBeIntersected)))
                                {
                                    dates.Add(date);
                                }
                            }

                            return dates;
                        })
                .DistinctUntilChanged(blackoutDates => blackoutDates,
                                      new GenericEqualityComparer<List<DateTime>>((first, second) => first.SequenceEqual(second),
                                                                                  list => list.GetOrderIndependentHashCode()))
                .ToPropertyEx(this, vm => vm.BlackoutDates, initialValue: new List<DateTime>())
                .DisposeWith(Disposal);

            // Uses the owner's minimum, not the effective one, in whole days rounded down.
            // Example: 2 days with a 30-day maximum gives the minimum text with 2 and the plural
            // label, followed by the maximum text with 30. With no maximum only the minimum part
            // is returned. A maximum of one day or less leaves the maximum text null.
            this.WhenAnyValue(vm => vm.UserMinTripDuration, vm => vm.EffectiveMaxTripDuration)
                .Select(changed =>
                        {
                            var minDays = (int)Math.Floor(changed.Item1.TotalDays);
                            var minDaysText = minDays > 1
                                                  ? string.Format(" {0} {1}", minDays, AppResource.daysmdlbl)
                                                  : string.Format(" {0} {1}", minDays, AppResource.daymdlbl);
                            var maxDays = changed.Item2.HasValue ? (int)Math.Floor(changed.Item2.Value.TotalDays) : (int?)null;
                            var maxDaysText = maxDays > 1 ? string.Format(" {0} {1}", maxDays, AppResource.daysmdlbl) : null;
                            if (!maxDays.HasValue)
                            {
                                return AppResource.minimumBookingPeriod + " " + NumbersHandler.ConvertToCurrentCulture(minDaysText);
                            }

                            return AppResource.minimumBookingPeriod + " " + NumbersHandler.ConvertToCurrentCulture(minDaysText) + " " +
                                   AppResource.maximumIs + " " + NumbersHandler.ConvertToCurrentCulture(maxDaysText);
                        })
                .ToPropertyEx(this, vm => vm.MinMaxMessage, initialValue: null)
                .DisposeWith(Disposal);

            // Whole days rounded down; anything under one day gives the same-day text. Example: 36
            // hours gives 1 with the singular label.
            this.WhenAnyValue(vm => vm.EffectiveAdvanceNoticeDuration)
                .Select(effectiveAdvanceNoticeDuration =>
                        {
                            var days = (int)Math.Floor(effectiveAdvanceNoticeDuration.TotalDays);
                            var daysText = days > 1
                                               ? string.Format(" {0} {1}", days, AppResource.daysmdlbl)
                                               : string.Format(" {0} {1}", days, AppResource.daymdlbl);
                            if (days <= 0)
                            {
                                return AppResource.ownerSameDayBooking ?? "";
                            }

                            return AppResource.ownerMustBeNotified + " " + NumbersHandler.ConvertToCurrentCulture(daysText) + " " + AppResource.beforeTripStarts;
                        })
                .ToPropertyEx(this, vm => vm.AdvanceNoticeMessage, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedStartTimeSpan)
                .Select(TimeSpanToString)
                .ToPropertyEx(this, vm => vm.SelectedStartTime, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedEndTimeSpan)
                .Select(TimeSpanToString)
                .ToPropertyEx(this, vm => vm.SelectedEndTime, initialValue: null)
                .DisposeWith(Disposal);

            // Length of the booking or trip being extended. It is null when either end is missing
            // or the ends are out of order.
            this.WhenAnyValue(vm => vm.EntityToBeExtendedFrom, vm => vm.EntityToBeExtendedTo)
                .Select(changed => changed.Item1.HasValue && changed.Item2.HasValue && changed.Item1.Value <= changed.Item2.Value
                                       ? changed.Item2.Value - changed.Item1.Value
                                       : (TimeSpan?)null)
                .ToPropertyEx(this, vm => vm.EntityToBeExtendedDuration, initialValue: null)
                .DisposeWith(Disposal);

            // Calendar start and end dates as separate streams, each emitting null before the
            // first selection value.
            var selectedStartDate = this.WhenAnyValue(vm => vm.SelectedTripDates, selectedTripDates => selectedTripDates?.StartDate)
                                        .StartWith((DateTime?)null);
            var selectedEndDate = this.WhenAnyValue(vm => vm.SelectedTripDates, selectedTripDates => selectedTripDates?.EndDate)
                                      .StartWith((DateTime?)null);

            // For an extension the start date is the extended entity's end date, whatever the
            // calendar holds; only the time comes from SelectedStartTimeSpan.
            ObservableEx.CombineLatest(this.WhenAnyValue(vm => vm.EntityToBeExtendedTo),
                                       selectedStartDate,
                                       this.WhenAnyValue(vm => vm.SelectedStartTimeSpan))
                        .Select(changed =>
                                {
                                    var startDate = changed.Item1 ?? changed.Item2;
                                    return startDate?.ChangeTime(changed.Item3);
                                })
                        .ToPropertyEx(this, vm => vm.SelectedStartDateTime, initialValue: null)
                        .DisposeWith(Disposal);

            ObservableEx.CombineLatest(selectedEndDate,
                                       this.WhenAnyValue(vm => vm.SelectedEndTimeSpan))
                        .Select(changed => changed.Item1?.ChangeTime(changed.Item2))
                        .ToPropertyEx(this, vm => vm.SelectedEndDateTime, initialValue: null)
                        .DisposeWith(Disposal);

            // Pushes the combined range into the validatable object only when both ends exist and
            // the start is not after the end; otherwise it pushes null. The value is assigned only
            // when it differs from the stored one.
            this.WhenAnyValue(vm => vm.SelectedStartDateTime, vm => vm.SelectedEndDateTime)
                .Subscribe(changed =>
                           {
                               var tripRange = changed.Item1.HasValue && changed.Item2.HasValue && changed.Item1.Value <= changed.Item2.Value
                                                   ? new Syncfusion.SfCalendar.XForms.SelectionRange(changed.Item1.Value, changed.Item2.Value)
                                                   : null;
                               if (TripRangeValidatableObject.Value != tripRange)
                               {
                                   TripRangeValidatableObject.Value = tripRange;
                               }
                           })
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedStartDateTime, vm => vm.SelectedEndDateTime)
                .Select(changed =>
                        {
                            if (!changed.Item1.HasValue || !changed.Item2.HasValue)
                            {
                                return TimeSpan.Zero;
                            }

                            var duration = changed.Item2.Value - changed.Item1.Value;
                            return duration < TimeSpan.Zero ? TimeSpan.Zero : duration;
                        })
                .ToPropertyEx(this, vm => vm.TripDuration, initialValue: TimeSpan.Zero)
                .DisposeWith(Disposal);

            // Example: 2 days, 3 hours and 15 minutes reads as scheduled for 2 days, 3 hours and
            // 15 minutes, with digits converted to the current culture. Days take the plural label
            // only above one.
            this.WhenAnyValue(vm => vm.TripDuration)
                .Select(tripDuration =>
                        {
                            var days = (int)Math.Floor(tripDuration.TotalDays);
                            var daysText = days > 1
                                               ? string.Format(" {0} {1}", days, AppResource.daysmdlbl)
                                               : string.Format(" {0} {1}", days, AppResource.daymdlbl);
                            return AppResource.Scheduledlbl + " " + AppResource.forLabel + " " +
                                   NumbersHandler.ConvertToCurrentCulture(daysText) + " " +
                                   NumbersHandler.ConvertToCurrentCulture(tripDuration.Hours.ToString()) + " " + AppResource.hourslowrmdlbl + " " +
                                   AppResource.andlowrmdlbl + " " +
                                   NumbersHandler.ConvertToCurrentCulture(tripDuration.Minutes.ToString()) + " " + AppResource.minutesmdlbl;
                        })
                .ToPropertyEx(this, vm => vm.ScheduledDurationMessage, initialValue: null)
                .DisposeWith(Disposal);

            // Picks the first high season whose IsActive accepts the selected range. It is null
            // when the range is invalid or there are no seasons.
            this.WhenAnyValue(vm => vm.SelectedStartDateTime, vm => vm.SelectedEndDateTime, vm => vm.HighSeasons)
                .Select(changed => changed.Item1.HasValue && changed.Item2.HasValue && changed.Item1.Value <= changed.Item2.Value &&
                                   changed.Item3 != null && changed.Item3.Length != 0
                                       ? changed.Item3.FirstOrDefault(highSeason => highSeason.IsActive(changed.Item1.Value, changed.Item2.Value))
                                       : null)
                .ToPropertyEx(this, vm => vm.CurrentSeason, initialValue: null)
                .DisposeWith(Disposal);

            // Compares the season's Duration with fractional days. Example: a 5-day season and a
            // 4.5-day trip give Rejected; 5 days or more gives Verified.
            this.WhenAnyValue(vm => vm.CurrentSeason, vm => vm.TripDuration)
                .Select(changed => changed.Item1 switch
                                   {
                                       null => HighSeasonState.None,
                                       var season when changed.Item2.TotalDays < season.Duration => HighSeasonState.Rejected,
                                       var season when changed.Item2.TotalDays >= season.Duration => HighSeasonState.Verified,
                                       _ => HighSeasonState.None
                                   })
                .ToPropertyEx(this, vm => vm.HighSeasonState, initialValue: HighSeasonState.None)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.HighSeasonState)
                .Select(highSeasonState => highSeasonState != HighSeasonState.None)
                .ToPropertyEx(this, vm => vm.IsIntersectedWithHighSeason, initialValue: false)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.HighSeasonState)
                .Select(highSeasonState => highSeasonState switch
                                           {
                                               HighSeasonState.Verified => "verify",
                                               HighSeasonState.Rejected => "profile_rejected",
                                               _ => null
                                           })
                .ToPropertyEx(this, vm => vm.HighSeasonConditionImage, initialValue: null)
                .DisposeWith(Disposal);

            // Formats MinimumHighSeasonDays and the season's start and end into the notice. The
            // MinValue and MaxValue fallbacks apply only when CurrentSeason is null.
            this.WhenAnyValue(vm => vm.HighSeasonState, vm => vm.CurrentSeason)
                .Select(changed => changed.Item1 switch
                                   {
                                       HighSeasonState.Verified or HighSeasonState.Rejected =>
                                           NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.highSeasonNotice,
                                                                                                MinimumHighSeasonDays,
                                                                                                changed.Item2?.StartDate ?? DateTime.MinValue,
                                                                                                changed.Item2?.EndDate ?? DateTime.MaxValue)),
                                       _ => null
                                   })
                .ToPropertyEx(this, vm => vm.HighSeasonAdvice, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.HighSeasonState)
                .Select(highSeasonState => highSeasonState is HighSeasonState.Verified or HighSeasonState.Rejected)
                .ToPropertyEx(this, vm => vm.IsHighSeasonActivated, initialValue: false)
                .DisposeWith(Disposal);

            // Full minimum passed to validation. An extension returns the configured extension
            // minimum unchanged. Otherwise, when the selection meets a high season, the result is
            // raised to at least five days. Example: bonus off, configuration 1 day, owner 2 days,
            // in high season gives max(2, 5, 1) = 5 days. Bonus on with a 3-day short-trip bound
            // and a 2-day limit outside a season gives 2 days.
            this.WhenAnyValue(vm => vm.ConfigurationMinTripDuration,
                              vm => vm.UserMinTripDuration,
                              vm => vm.ConfigurationMinTripExtensionDuration,
                              vm => vm.UserLimitRentalDuration,
                              vm => vm.IsShortTipBonusEnabled,
                              vm => vm.ShortTripDuration,
                              vm => vm.IsExtension,
                              vm => vm.EntityToBeExtendedDuration,
                              vm => vm.IsIntersectedWithHighSeason,
                              (configurationMinTripDuration,
                               userMinTripDuration,
                               configurationMinTripExtensionDuration,
                               userLimitRentalDuration,
                               isShortTipBonusEnabled,
                               shortTripDuration,
                               isExtension,
                               entityToBeExtendedDuration,
                               isIntersectedWithHighSeason) => (configurationMinTripDuration,
                                                                userMinTripDuration,
                                                                configurationMinTripExtensionDuration,
                                                                userLimitRentalDuration,
                                                                isShortTipBonusEnabled,
                                                                shortTripDuration,
                                                                isExtension,
                                                                entityToBeExtendedDuration,
                                                                isIntersectedWithHighSeason))
                .Select(changed =>
                        {
                            if (changed.isExtension)
                            {
                                return changed.configurationMinTripExtensionDuration;
                            }

                            if (!changed.isShortTipBonusEnabled)
                            {
                                var minTripDuration = changed.configurationMinTripDuration.Max(changed.userMinTripDuration);
                                return changed.isIntersectedWithHighSeason
                                           ? minTripDuration.Max(_minimumHighSeasonDuration).Max(_absoluteMinimumTripDuration)
                                           : minTripDuration.Max(_absoluteMinimumTripDuration);
                            }

                            if (changed.isIntersectedWithHighSeason)
                            {
                                var minTripDuration = changed.userLimitRentalDuration.HasValue
                                                          ? changed.shortTripDuration.Min(changed.userLimitRentalDuration.Value)
                                                          : changed.configurationMinTripDuration.Max(changed.userMinTripDuration);
                                return minTripDuration.Max(_minimumHighSeasonDuration).Max(_absoluteMinimumTripDuration);
                            }

                            if (changed.userLimitRentalDuration.HasValue)
                            {
                                return changed.shortTripDuration.Min(changed.userLimitRentalDuration.Value).Max(_absoluteMinimumTripDuration);
                            }

                            return changed.configurationMinTripDuration.Max(changed.userMinTripDuration).Max(_absoluteMinimumTripDuration);
                        })
                .ToPropertyEx(this, vm => vm.EffectiveMinTripDuration, initialValue: _absoluteMinimumTripDuration)
                .DisposeWith(Disposal);

            // Blocked hours are a daily window. The start is checked against the windows beginning
            // on the start date and on the day before, and the end likewise for the end date. For
            // extensions only the end is checked, because the start is fixed.
            this.WhenAnyValue(vm => vm.SelectedStartDateTime,
                              vm => vm.SelectedEndDateTime,
                              vm => vm.UserSelectedBlockedTimeLimit,
                              vm => vm.IsExtension)
                .Select(changed =>
                        {
                            var (selectedStartDateTime, selectedEndDateTime, userSelectedBlockedTimeLimit, isExtension) = changed;
                            if (!userSelectedBlockedTimeLimit.HasValue || !selectedStartDateTime.HasValue || !selectedEndDateTime.HasValue)
                            {
                                return BlockTimesState.None;
                            }

                            var startDateTime = selectedStartDateTime.Value;
                            var endDateTime = selectedEndDateTime.Value;
                            if (startDateTime > endDateTime)
                            {
                                return BlockTimesState.None;
                            }

                            var (blockedStartTime, blockedEndTime) = userSelectedBlockedTimeLimit.Value;
                            //the blocked time passes midnight, so it ends on the next day
                            var daysToBlockedEnd = blockedStartTime > blockedEndTime ? 1 : 0;

                            // Example with a 22:00 to 06:00 window: a start at 03:00 falls before
                            // the 06:00 end of the window that began the previous evening, so it
                            // is Rejected. A start at 23:00 falls in the window beginning that day
                            // and is also Rejected. A start at 10:00 passes.
                            if (!isExtension)
                            {
                                var startDayBlockedFrom = startDateTime.Date.Add(blockedStartTime);
                                var startDayBlockedTo = startDateTime.Date.AddDays(daysToBlockedEnd).Add(blockedEndTime);
                                // For a window within one day, the previous day's end lies before
                                // the start date, so only the first test can match.
                                if ((startDateTime >= startDayBlockedFrom && startDateTime <= startDayBlockedTo) || startDateTime <= startDayBlockedTo.AddDays(-1))
                                {
                                    return BlockTimesState.Rejected;
                                }
                            }

                            // The end time gets the same two tests; the result is Verified only
                            // when neither matches.
                            var endDayBlockedFrom = endDateTime.Date.Add(blockedStartTime);
                            var endDayBlockedTo = endDateTime.Date.AddDays(daysToBlockedEnd).Add(blockedEndTime);
                            return (endDateTime >= endDayBlockedFrom && endDateTime <= endDayBlockedTo) || endDateTime <= endDayBlockedTo.AddDays(-1)
                                       ? BlockTimesState.Rejected
                                       : BlockTimesState.Verified;
                        })
                .ToPropertyEx(this, vm => vm.BlockTimesState, initialValue: BlockTimesState.None)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.BlockTimesState)
                .Select(blockTimesState => blockTimesState switch
                                           {
                                               BlockTimesState.Verified => "verify",
                                               BlockTimesState.Rejected => "profile_rejected",
                                               _ => null
                                           })
                .ToPropertyEx(this, vm => vm.TimeLimitConditionImage, initialValue: null)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.BlockTimesState)
                .Select(blockTimesState => blockTimesState is BlockTimesState.Verified or BlockTimesState.Rejected)
                .ToPropertyEx(this, vm => vm.IsBlockTimeLimitActivated, initialValue: false)
                .DisposeWith(Disposal);

            // Formats the window's start and end as times on today's date into the notice. The
            // zero fallbacks apply only when no window is set.
            this.WhenAnyValue(vm => vm.BlockTimesState, vm => vm.UserSelectedBlockedTimeLimit)
                .Select(changed => changed.Item1 switch
                                   {
                                       BlockTimesState.Verified or BlockTimesState.Rejected =>
                                           NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.blockTimeLimitNotice,
                                                                                                DateTime.Now.Date.Add(changed.Item2?.Item1 ?? TimeSpan.Zero),
                                                                                                DateTime.Now.Date.Add(changed.Item2?.Item2 ?? TimeSpan.Zero))),
                                       _ => null
                                   })
                .ToPropertyEx(this, vm => vm.BlockTimeLimitAdvice, initialValue: null)
                .DisposeWith(Disposal);

            // Each command routes its thrown exceptions to the shared Exceptions handler.
            ResetCommand = ReactiveCommand.Create(ExecuteResetCommand);
            ResetCommand.ThrownExceptions.Subscribe(Exceptions);

            StartTimePickerUnfocusedCommand = ReactiveCommand.Create(ExecuteStartTimePickerUnfocusedCommand);
            StartTimePickerUnfocusedCommand.ThrownExceptions.Subscribe(Exceptions);

            EndTimePickerUnfocusedCommand = ReactiveCommand.Create(ExecuteEndTimePickerUnfocusedCommand);
            EndTimePickerUnfocusedCommand.ThrownExceptions.Subscribe(Exceptions);

            // The start picker opens only when no other command is running and the start is
            // changeable, which rules out extensions.
            var canOpenStartTimePicker = ObservableEx.CombineLatest(NoCommandsIsExecuting,
                                                                    this.WhenAnyValue(vm => vm.IsStartTimeChangeable))
                                                     .Select(ReactiveHelpers.CanExecuteCombiner);
            OpenStartTimePickerCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenStartTimePickerCommand, canOpenStartTimePicker, Exceptions);
            OpenEndTimePickerCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenEndTimePickerCommand, NoCommandsIsExecuting, Exceptions);

            // Submitting is enabled only while no command runs, HighSeasonState is None or
            // Verified, and BlockTimesState is None or Verified.
            var canSubmit = ObservableEx.CombineLatest(NoCommandsIsExecuting,
                                                       this.WhenAnyValue(vm => vm.HighSeasonState)
                                                           .Select(highSeasonState => highSeasonState is HighSeasonState.None or HighSeasonState.Verified),
                                                       this.WhenAnyValue(vm => vm.BlockTimesState)
                                                           .Select(blockTimesState => blockTimesState is BlockTimesState.None or BlockTimesState.Verified))
                                        .Select(ReactiveHelpers.CanExecuteCombiner);
            SubmitBookingAvailabilityCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitBookingAvailabilityCommand, canSubmit, Exceptions);

            // The page's busy state follows NoCommandsIsExecuting. The listed IsExecuting streams
            // are registered with the base class as non-parallel commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(new IObservable<bool>[]
                                        {
                                            ResetCommand.IsExecuting,
                                            StartTimePickerUnfocusedCommand.IsExecuting,
                                            EndTimePickerUnfocusedCommand.IsExecuting,
                                            OpenStartTimePickerCommand.IsExecuting,
                                            OpenStartTimePickerCommand.IsExecuting,
                                            OpenEndTimePickerCommand.IsExecuting,
                                            SubmitBookingAvailabilityCommand.IsExecuting
                                        });
        }
        #endregion
        
        #region Methods
        
        /// <summary>
        /// Places the time on today's date to format it as 12-hour hh:mm with the AM/PM designator,
        /// then converts the digits for the current culture. Example: 13:30 formats as 01:30 with
        /// the PM designator.
        /// </summary>
        private static string TimeSpanToString(TimeSpan timespan)
        {
            var timePart = DateTime.Today.Add(timespan);
            return NumbersHandler.ConvertToCurrentCulture(timePart.ToString("hh:mm tt"));
        }
        
        /// <summary>
        /// Turns the owner's availability schedule into blocked ranges. A null schedule and the
        /// Always type yield nothing, and an unknown type throws.
        /// </summary>
        private static IEnumerable<SelectionRange> GetBlockedRangesFromOwnerSchedule(Schedule? schedule)
        {
            if (schedule == null)
            {
                yield break;
            }

            var today = DateTime.Today.Date;
            var max = today.Add(_coveredInterval);
            switch (schedule.ScheduleType)
            {
                case (int)ScheduleType.Always: //should not occur
                    yield break;
                // Working days: blocks each Friday 00:00 to Sunday 00:00, starting from the latest
                // Friday on or before today. Example: on a Wednesday the first range starts five
                // days back, then one follows every seven days up to the 365-day horizon.
                case (int)ScheduleType.WorkingDays:
                    DateTime startOfTheBlockRange = today.DayOfWeek switch
                    {
                        DayOfWeek.Friday => today,
                        DayOfWeek.Saturday => today.AddDays(-1),
                        DayOfWeek.Sunday => today.AddDays(-2),
                        DayOfWeek.Monday => today.AddDays(-3),
                        DayOfWeek.Tuesday => today.AddDays(-4),
                        DayOfWeek.Wednesday => today.AddDays(-5),
                        DayOfWeek.Thursday => today.AddDays(-6),
                        var value => throw new InvalidEnumArgumentException(nameof(DayOfWeek), (int)value, typeof(DayOfWeek))
                    };
                    while (startOfTheBlockRange <= max)
                    {
                        var endOfTheBlockRange = startOfTheBlockRange.AddDays(2 /* 2 days weekend */);
                        // The range that reaches the horizon is left open to DateTime.MaxValue, so
                        // nothing past the horizon appears free.
                        if (endOfTheBlockRange >= max)
                        {
                            endOfTheBlockRange = DateTime.MaxValue;
                        }
                        yield return new SelectionRange(startOfTheBlockRange, endOfTheBlockRange);
                        startOfTheBlockRange = startOfTheBlockRange.AddDays(7);
                    }
                    break;
                // Weekends: blocks each Sunday 00:00 to Friday 00:00, starting from the latest
                // Sunday on or before today, so only Friday and Saturday stay open.
                case (int)ScheduleType.Weekends:
                    startOfTheBlockRange = today.DayOfWeek switch
                    {
                        DayOfWeek.Friday => today.AddDays(-5),
                        DayOfWeek.Saturday => today.AddDays(-6),
                        DayOfWeek.Sunday => today,
                        DayOfWeek.Monday => today.AddDays(-1),
                        DayOfWeek.Tuesday => today.AddDays(-2),
                        DayOfWeek.Wednesday => today.AddDays(-3),
                        DayOfWeek.Thursday => today.AddDays(-4),
                        var value => throw new InvalidEnumArgumentException(nameof(DayOfWeek), (int)value, typeof(DayOfWeek))
                    };
                    while (startOfTheBlockRange <= max)
                    {
                        var endOfTheBlockRange = startOfTheBlockRange.AddDays(5 /* 5 days weekdays */);
                        if (endOfTheBlockRange >= max)
                        {
                            endOfTheBlockRange = DateTime.MaxValue;
                        }
                        yield return new SelectionRange(startOfTheBlockRange, endOfTheBlockRange);
                        startOfTheBlockRange = startOfTheBlockRange.AddDays(7);
                    }
                    break;
                // Custom periods are the available windows, and the gaps around them are returned.
                // Periods are parsed as dates and ordered by midpoint, with the two tick counts
                // summed as BigInteger. The result is everything before the first period, between
                // each neighbouring pair, and after the last. Example: periods day 3 to 5 and day
                // 10 to 12 give MinValue to 3, 5 to 10, and 12 to MaxValue. An empty list yields
                // nothing.
                case (int)ScheduleType.Custom:
                    //convert schedule periods string into schedule periods
                    var orderedSchedulePeriods = schedule.CustomSchedulePeriods
                                                         .Select(schedulePeriod => new SelectionRange(
                                                                     new DateTimeHandler(
                                                                             schedulePeriod.FromDate,
                                                                             DateFormat.dateOnly,
                                                                             DateFormat.MangoDate)
                                                                        .Date,
                                                                     new DateTimeHandler(
                                                                             schedulePeriod.ToDate,
                                                                             DateFormat.dateOnly,
                                                                             DateFormat.MangoDate)
                                                                        .Date
                                                                     ))
                                                         .OrderBy(range => ((BigInteger)range.StartDate.Ticks + (BigInteger)range.EndDate.Ticks) / 2)
                                                         .ToArray();

                    var numOfSchedulePeriods = orderedSchedulePeriods.Length;
                    for (var index = 0; index < numOfSchedulePeriods; index++)
                    {
                        var hadReturned = false;
                        // A single period is both first and last, so it gives only the before and
                        // after ranges.
                        if (index == 0)
                        {
                            yield return new SelectionRange(DateTime.MinValue, orderedSchedulePeriods[index].StartDate);
                            hadReturned = true;
                        }

                        if (index == numOfSchedulePeriods - 1)
                        {
                            yield return new SelectionRange(orderedSchedulePeriods[index].EndDate, DateTime.MaxValue);
                            hadReturned = true;
                        }

                        if (!hadReturned)
                        {
                            yield return new SelectionRange(orderedSchedulePeriods[index - 1].EndDate,
                                                            orderedSchedulePeriods[index].StartDate);
                        }
                    }
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(ScheduleType), schedule.ScheduleType, typeof(ScheduleType));
            }
        }

        /// <summary>
        /// A null input gives an empty sequence. Entries with a blank from or to date are skipped,
        /// and the rest are parsed as date-only values into ranges.
        /// </summary>
        private static IEnumerable<SelectionRange> GetBlockedRangesFromOwnerBookings(IEnumerable<CustomSchedulePeriods>? ownerBookings)
        {
            if (ownerBookings == null)
            {
                return Enumerable.Empty<SelectionRange>();
            }
            return ownerBookings.Where(booking => !string.IsNullOrWhiteSpace(booking.FromDate) &&
                                                  !string.IsNullOrWhiteSpace(booking.ToDate))
                                .Select(booking => (booking,
                                                    bookingFromDate: new DateTimeHandler(
                                                            booking.FromDate,
                                                            DateFormat.dateOnly,
                                                            DateFormat.MangoDate)
                                                       .Date))
                                .Select(a => (a,
                                              bookingToDate: new DateTimeHandler(
                                                      a.booking.ToDate,
                                                      DateFormat.dateOnly,
                                                      DateFormat.MangoDate)
                                                 .Date))
                                .Select(a => new SelectionRange(a.a.bookingFromDate, a.bookingToDate));
        }

        /// <summary>
        /// Each recognised booking or trip type is read by its own GetSelectionRangeForBooking; any
        /// other object gives null.
        /// </summary>
        private static SelectionRange? GetFromAndToDatesFromToBeExtendedEntity(object unCastedEntityToBeExtended)
        {
            return unCastedEntityToBeExtended switch
            {
                TripsDriver tripsDriver => BaseTrip.GetSelectionRangeForBooking(tripsDriver),
                BaseTripsObservable baseTripsObservable => BaseTrip.GetSelectionRangeForBooking(baseTripsObservable),
                NormalBookingDriver normalBookingDriver => CommonBaseBooking.GetSelectionRangeForBooking(normalBookingDriver),
                BookingDriver bookingDriver => BaseBooking.GetSelectionRangeForBooking(bookingDriver),
                _ => null
            };
        }
        /// <summary>
        /// Slides a window of the given duration forward in five-minute steps until it overlaps no
        /// blocked range. When the window meets a blocked range open to DateTime.MaxValue, no free
        /// position exists ahead, so the current window is returned.
        /// </summary>
        private static Syncfusion.SfCalendar.XForms.SelectionRange GetFirstNonBlockedRange(SelectionRange[]? blockedRanges, TimeSpan duration, DateTime startDate)
        {
            var endDate = startDate + duration;
            if (blockedRanges == null)
            {
                return new Syncfusion.SfCalendar.XForms.SelectionRange(startDate, endDate);
            }

            // Example: a one-day window starting at 10:00 against a block ending at 10:30 moves
            // forward in 5-minute steps until IsIntersect no longer reports an overlap. Start and
            // end shift together, so the duration is kept.
            while (blockedRanges.Any(blockedRange => blockedRange.IsIntersect(startDate, endDate)))
            {
                // A block open to DateTime.MaxValue can never be passed by sliding forward, so the
                // loop stops here instead of running forever.
                if (blockedRanges.Any(blockedRange => blockedRange.EndDate == DateTime.MaxValue && blockedRange.IsIntersect(startDate, endDate)))
                {
                    break;
                }

                startDate += _minimumTripInterval;
                endDate += _minimumTripInterval;
            }

            return new Syncfusion.SfCalendar.XForms.SelectionRange(startDate, endDate);
        }

        /// <summary>
        /// Compares only neighbours, so the list should be ordered by start. Each range is merged
        /// into its predecessor when the gap between them is shorter than minTripDuration. After a
        /// merge the index steps back, so the merged range is compared with its new predecessor.
        /// Example with a one-day minimum: a range ending at day 3 00:00 and another starting at
        /// day 3 12:00 leave a 12-hour gap and become one range.
        /// </summary>
        private static void ModifyTooCloseRanges(IList<SelectionRange> blackoutRanges, TimeSpan minTripDuration)
        {
            for (var index = 1; index < blackoutRanges.Count; index++)
            {
                var isIndexWasDecremented = false;
                var difference = blackoutRanges[index].StartDate - blackoutRanges[index - 1].EndDate;
                if (difference < minTripDuration)
                {
                    blackoutRanges[index] = blackoutRanges[index].Union(blackoutRanges[index - 1]);
                    // Remove deletes the first element equal to the predecessor and returns true.
                    // This shrinks the list by one and triggers the step back.
                    isIndexWasDecremented = blackoutRanges.Remove(blackoutRanges[index - 1]);
                }

                if (isIndexWasDecremented)
                {
                    index--;
                }
            }
        }
        /// <summary>
        /// Copies the owner's preferences, given in days, into the Reactive inputs. No maximum
        /// becomes TimeSpan.MaxValue and no rental limit stays null. Blocked times are parsed with
        /// the hh:mm tt format only when IsBlockedTimesSet is true; otherwise they are cleared.
        /// </summary>
        private void SetTripPreferencesProperties(TripPreference tripPreferences)
        {
            UserMinTripDuration = TimeSpan.FromDays(tripPreferences.MinTripDays);
            UserMaxTripDuration = tripPreferences.MaxTripDays.HasValue ? TimeSpan.FromDays(tripPreferences.MaxTripDays.Value) : TimeSpan.MaxValue;
            UserLimitRentalDuration = tripPreferences.LimitRentalDays.HasValue ? TimeSpan.FromDays(tripPreferences.LimitRentalDays.Value) : null;
            UserAdvanceNoticeDuration = TimeSpan.FromDays(tripPreferences.AdvanceNoticeInDays);
            UserBlockedStartTime = tripPreferences.IsBlockedTimesSet ? DateTimeHandler.ToTimeSpan(tripPreferences.BlockedStartTime, DateFormat.hhmmtt) : null;
            UserBlockedEndTime = tripPreferences.IsBlockedTimesSet ? DateTimeHandler.ToTimeSpan(tripPreferences.BlockedEndTime, DateFormat.hhmmtt) : null;
        }

        /// <summary>
        /// Last bookable moment from the license: the expiry date plus the grace period minus the
        /// blocking lead. Example: 60 days of grace and a 7-day lead put the limit 53 days after
        /// expiry. A null license gives one year from now.
        /// </summary>
        private DateTime GetMaxDateFromLicense(BaseLicense? license)
            => license != null //license can be null
                   ? new DateTimeHandler(license.ExpiryDate, DateFormat.dateOnly, DateFormat.MangoDate).Date
                                                        .Add(GraceDurationAfterVehicleLicenseExpiry!.Value)
                                                        .Subtract(DurationToBlockBookingBeforeVehicleLicenseExpiry!.Value)
                   : DateTime.Now.AddYears(1);// if license is null there is no booking for now
        /// <summary>
        /// Blocks everything from that moment onward; a null license blocks nothing.
        /// </summary>
        private SelectionRange? GetBlockedRangeFromLicense(License? license)
        {
            if (license == null)
            {
                return null;
            }

            var maxDate = GetMaxDateFromLicense(license);

            return new SelectionRange(maxDate, DateTime.MaxValue); //null is also a valid value for license, for example if the license is expired and not retrieved by the server so there is no blocked range to return
        }
        /// <summary>
        /// Returns whether navigation should continue. It returns true without a prompt when the
        /// vehicle has no price category, no referral configurations exist, or none matches both
        /// the category and the trip length. Otherwise it shows a reward prompt, and Continue
        /// returns true while the modify-dates choice returns false.
        /// </summary>
        private async Task<bool> ShowReferralPopupIfNeeded(DateTime startDate, DateTime endDate)
        {
            var modelPriceCategoryCode = VehicleDetails.ModelPriceCategory?.Code;
            if (string.IsNullOrWhiteSpace(modelPriceCategoryCode))
            {
                return true;
            }

            var response = await _paymentService.GetCurrentDriverReferralConfigurations();
            // Trip length in fractional days, compared with each configuration's bounds; a missing
            // bound counts as zero.
            var daysCount = (endDate - startDate).TotalDays;

            if (response.Data.Count <= 0)
            {
                return true;
            }
            var currentDriverReferralConfigs = response.Data.Where(config => config.VehicleCategoryCode == modelPriceCategoryCode).ToArray();
            var driverCurrentReferralConfigForCurrentBooking = currentDriverReferralConfigs.FirstOrDefault(config =>
                                                config.VehicleCategoryCode == modelPriceCategoryCode && config.MinimumDuration.GetValueOrDefault() <= daysCount &&
                                                config.MaximumDuration.GetValueOrDefault() >= daysCount);

            if (driverCurrentReferralConfigForCurrentBooking == null)
            {
                return true;
            }

            // Higher levels are the other configurations of the same category whose minimum is at
            // least the current trip length.
            var upComingLevels = currentDriverReferralConfigs.Where(config => config != driverCurrentReferralConfigForCurrentBooking && config.MinimumDuration.GetValueOrDefault() >= daysCount).ToArray();

            if (upComingLevels.Length == 0)
            {
                return await _pageDialogService.DisplayAlertAsync(CommonResource.congratulations,
                                                                  string.Format(AppResource.youWillGetReferralReward, driverCurrentReferralConfigForCurrentBooking.DiscountValue.GetValueOrDefault()),
                                                                  AppResource.Continue,
                                                                  AppResource.modifyDates);
            }

            var listOfOffers = new List<string>();
            // Example: a 3-day trip matches the level for 1 to 4 days, and the upcoming levels 5
            // to 9 and 10 to 365 give a between-5-and-9 offer and a 10-or-more offer. A level
            // starting at 1 is phrased from its maximum plus one, and a maximum of 100 or more is
            // phrased as open-ended.
            foreach (var upComingLevel in upComingLevels)
            {
                if (upComingLevel.MinimumDuration == 1)
                {
                    listOfOffers.Add(string.Format(AppResource.referralDaysOrMoreToGet,
                                                   upComingLevel.MaximumDuration.GetValueOrDefault() + 1,
                                                   upComingLevel.DiscountValue.GetValueOrDefault()));
                }
                else if (upComingLevel.MaximumDuration >= 100)
                {
                    listOfOffers.Add(string.Format(AppResource.referralDaysOrMoreToGet,
                                                   upComingLevel.MinimumDuration.GetValueOrDefault(),
                                                   upComingLevel.DiscountValue.GetValueOrDefault()));
                }
                else
                {
                    listOfOffers.Add(string.Format(AppResource.referralBetweenDaysToGet,
                                                   upComingLevel.MinimumDuration.GetValueOrDefault(),
                                                   upComingLevel.MaximumDuration.GetValueOrDefault(),
                                                   upComingLevel.DiscountValue.GetValueOrDefault()));
                }
            }

            // The offers are joined with the padded 'or' text after the 'book' prefix and closed
            // with a full stop.
            var message = AppResource.bookSpace + string.Join(AppResource.orSpacePadded, listOfOffers) + ".";

            return await _pageDialogService.DisplayAlertAsync(CommonResource.congratulations,
                                                              $"{string.Format(AppResource.youWillGetReferralReward, driverCurrentReferralConfigForCurrentBooking.DiscountValue.GetValueOrDefault())} {AppResource.referralIncreaseTripDays} {message}",
                                                              AppResource.Continue,
                                                              AppResource.modifyDates);
        }

        /// <summary>
        /// Clears the calendar selection and restores the default 00:05 and 23:55 times. With no
        /// end date, SelectedEndDateTime becomes null and the validated range is cleared.
        /// </summary>
        private void ResetDates()
        {
            SelectedTripDates = null;
            SelectedStartTimeSpan = TimeSpan.Zero.Add(BookingAvailabilityPageViewModel._minimumTripInterval);
            SelectedEndTimeSpan = TimeSpan.FromHours(24).Subtract(BookingAvailabilityPageViewModel._minimumTripInterval);
        }

        private void ExecuteResetCommand()
        {
            ResetDates();
        }
        
        private void ExecuteStartTimePickerUnfocusedCommand()
        {
            return;
        }
        private void ExecuteEndTimePickerUnfocusedCommand()
        {
            return;
        }
        private async Task ExecuteOpenStartTimePickerCommand()
        {
            await OpenTimePickerPopup(TimePickerTypes.StartTime);
        }
        private async Task ExecuteOpenEndTimePickerCommand()
        {
            await OpenTimePickerPopup(TimePickerTypes.EndTime);
        }
        
        /// <summary>
        /// Opens the time picker popup with the current value and a command that writes the picked
        /// TimeSpan back to the matching property. An unknown picker type passes a null command.
        /// The picked value must be a TimeSpan, or the cast throws.
        /// </summary>
        private async Task OpenTimePickerPopup(TimePickerTypes pickerType)
        {
            Command onTimeSelectedCommand;
            switch (pickerType)
            {
                case TimePickerTypes.StartTime:
                    onTimeSelectedCommand = new Command(time => SelectedStartTimeSpan = (TimeSpan)time);
                    break;
                case TimePickerTypes.EndTime:
                    onTimeSelectedCommand = new Command(time => SelectedEndTimeSpan = (TimeSpan)time);
                    break;
                default:
                    onTimeSelectedCommand = null;
                    break;
            }

            await NavigationService.NavigateAsync("Vehicle_TimePickerPopup",
                                                  new NavigationParameters
                                                  {
                                                      { "PreviousTime", pickerType == TimePickerTypes.StartTime ? SelectedStartTimeSpan : SelectedEndTimeSpan },
                                                      { "PickerType", pickerType },
                                                      { "ConfirmCommand", onTimeSelectedCommand }
                                                  });
        }
        
        /// <summary>
        /// The validation command is built from the current values and run before Validate is read.
        /// Any failures are shown as a dash-prefixed list, one per line, and stop the submission.
        /// </summary>
        private async Task ExecuteSubmitBookingAvailabilityCommand()
        {
            var validateRangeCommandExecution = ValidateRangeCommand.TryExecuteCommand();
            var validationResult = TripRangeValidatableObject.Validate();
            if (!validationResult)
            {
                await _pageDialogService.DisplayAlertAsync(null, string.Join(Environment.NewLine, TripRangeValidatableObject.Errors.Select(error => "- " + error)), CoreResource.ok);
                return;
            }

            // The chosen moments are stored in the shared StateManager and also passed as
            // navigation parameters under the same keys.
            var startTime = SelectedStartDateTime!.Value;
            var endTime = SelectedEndDateTime!.Value;
            Singleton<StateManager>.Instance.SetItem("StartDate", startTime);
            Singleton<StateManager>.Instance.SetItem("EndDate", endTime);
            var navParameters = new NavigationParameters
                                {
                                    { "StartDate", startTime },
                                    { "EndDate", endTime },
                                    { "VehicleDetails", VehicleDetails }
                                };
            // A new booking goes to review only when the referral prompt, if shown, is answered
            // with Continue.
            if (IsExtension == false)
            {
                // Check for Referral reward
                if (await ShowReferralPopupIfNeeded(startTime, endTime))
                {
                    await NavigationService.NavigateAsync("Booking_BookingReview", navParameters);
                }

                return;
            }

            //we assume BeforePickup and AfterPickup mutually exclusive
            if (ModifyReservationMode != null)
            {
                // Adds the mode, plus the booking under BookingToBeModified for BeforePickup or
                // the trip under TripToBeModified for the other two modes.
                switch (ModifyReservationMode)
                {
                    case Enums.ModifyReservationMode.BeforePickup:
                        navParameters.Add("ModifyReservationMode", ModifyReservationMode);
                        navParameters.Add("BookingToBeModified", BookingToBeExtended);
                        break;
                    case Enums.ModifyReservationMode.AfterPickup:
                        navParameters.Add("ModifyReservationMode", ModifyReservationMode);
                        navParameters.Add("TripToBeModified", TripToBeExtended);
                        break;
                    case Enums.ModifyReservationMode.AfterDropOff:
                        navParameters.Add("ModifyReservationMode", ModifyReservationMode);
                        navParameters.Add("TripToBeModified", TripToBeExtended);
                        break;
                    default:
                        break;
                }
            }

            await NavigationService.NavigateAsync("Booking_BookingReview", navParameters);
        }

        /// <summary>
        /// Order matters. Configuration values are set first, and high seasons are requested
        /// without waiting. The vehicle data and driver bookings then fill the blocked sources, and
        /// finally the high seasons are awaited and stored. A failed or cancelled lookup leaves
        /// HighSeasons null.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The minimum trip is the larger of the day and hour settings. Example: 1 day and 12
            // hours give 1 day.
            ConfigurationMinTripDuration = TimeSpan.FromDays(_configurationsManager.Configurations.Vehicle.MinimumTripDurationInDays).Max(TimeSpan.FromHours(_configurationsManager.Configurations.Vehicle.MinimumTripDurationInHours));
            ConfigurationMaxTripDuration = TimeSpan.FromDays(_configurationsManager.Configurations.Vehicle.MaximumTripDurationInDays);
            ConfigurationMinTripExtensionDuration = TimeSpan.FromHours(_configurationsManager.Configurations.Vehicle.MinimumExtensionTripDurationInHours);
            ConfigurationAdvanceNoticeDuration = TimeSpan.FromDays(_configurationsManager.Configurations.Vehicle.AdvanceNoticeDurationBeforeBookingStartInDays);
            IsShortTipBonusEnabled = _configurationsManager.Configurations.Vehicle.EnableShortTripBonus;
            ShortTripDuration = TimeSpan.FromDays(_configurationsManager.Configurations.Vehicle.UpperBoundDurationForShortTripsInDays);
            MaximumNumberOfPendingRequestsForDriverAtATime = _configurationsManager.Configurations.Vehicle.MaximumNumberOfPendingRequestsForDriverAtATime;
            DurationToBlockBookingBeforeVehicleLicenseExpiry = TimeSpan.FromDays(_configurationsManager.Configurations.Vehicle.DurationToBlockBookingBeforeVehicleLicenseExpiryInDays);
            // Grace months count as 30 days each, using the larger of the vehicle and identity
            // settings. Example: 2 and 3 months give 90 days.
            GraceDurationAfterVehicleLicenseExpiry = TimeSpan.FromDays(
                    Math.Max(_configurationsManager.Configurations.Vehicle.GraceDurationAfterVehicleLicenseExpiryInMonths, _configurationsManager.Configurations.Identity.GraceDurationAfterVehicleLicenseExpiryInMonths) * 30);
            var highSeasonsTask = _lookups.GetHighSeasons()
                                          .ContinueWith(result => result.Status == TaskStatus.RanToCompletion ? result.Result.Data : null);

            if (parameters.TryGetValue("VehicleDetails", out object unCastedVehicleDetails))
            {
                string? vehicleCode = null;
                License? license = null;
                Schedule? schedule = null;
                IList<CustomSchedulePeriods>? ownerBookings = null;
                // Fallback preferences with no advance notice and no minimum, used when the
                // vehicle supplies none.
                TripPreference tripPreferences = new()
                                                 {
                                                     AdvanceNoticeInDays = 0,
                                                     MinTripDays = 0
                                                 };
                switch (unCastedVehicleDetails)
                {
                    // Schedule is not read for this type, so schedule stays null and no
                    // owner-schedule ranges are produced.
                    case BrowseVehicleDetail vehicleDetail:
                        SetTripPreferencesProperties(vehicleDetail.TripPreferences ?? tripPreferences);
                        vehicleCode = vehicleDetail.VehicleCode;
                        license = vehicleDetail.License;
                        VehicleDetails = vehicleDetail;
                        break;
                    case BrowseVehicleDetails vehicleDetails:
                        SetTripPreferencesProperties(vehicleDetails.TripPreferences ?? tripPreferences);
                        vehicleCode = vehicleDetails.VehicleCode;
                        license = vehicleDetails.License;
                        schedule = vehicleDetails.Schedule;
                        VehicleDetails = vehicleDetails;
                        break;
                    default:
                        SetTripPreferencesProperties(tripPreferences);
                        break;
                }

                OwnerScheduleBlockedRanges = GetBlockedRangesFromOwnerSchedule(schedule).ToArray();
                OwnerBookingsBlockedRanges = GetBlockedRangesFromOwnerBookings(ownerBookings).ToArray();
                // Fetches the driver's confirmed, modified-and-confirmed and pending bookings
                // across all vehicles.
                var driverBookingsResponse = await _bookingService.GetDriverBookings(
                                                     BookingCriteria.CreateBookingCriteria(null,
                                                                                           null,
                                                                                           null,
                                                                                           new List<int> //both modification and cancelling are not active bookings
                                                                                           {
                                                                                               (int)BookingStatus.Confirmed,
                                                                                               (int)BookingStatus.BookingModifiedAndConfirmed,
                                                                                               (int)BookingStatus.Pending
                                                                                           }));
                // Confirmed bookings block their dates whatever the vehicle, while pending ones
                // block only when they are for this vehicle. Ranges that cannot be read come back
                // null and are dropped.
                DriverBookingsBlockedRanges = driverBookingsResponse.Data.Where(
                                                                            booking => booking.BookingStatus is (int)BookingStatus.Confirmed or (int)BookingStatus.BookingModifiedAndConfirmed ||
                                                                                       booking.BookingStatus == (int)BookingStatus.Pending && booking.VehicleSummary.Code == vehicleCode)
                                                                    .Select(booking => CommonBaseBooking.GetSelectionRangeForBooking(booking))
                                                                    .Where(range => range != null).ToArray();
                // Every pending booking, on any vehicle, counts towards the pending-request limit.
                PendingBookingsRanges = driverBookingsResponse.Data.Where(booking => booking.BookingStatus == (int)BookingStatus.Pending)
                                                              .Select(booking => CommonBaseBooking.GetSelectionRangeForBooking(booking))
                                                              .Where(range => range != null).ToArray();
                LicenseBlockedRange = GetBlockedRangeFromLicense(license);
                // A trip to modify takes precedence; otherwise a booking is used. Setting either
                // one switches the page into extension mode through IsExtension.
                if (parameters.TryGetValue("TripToBeModified", out object tripToBeModified))
                {
                    TripToBeExtended = tripToBeModified;
                }
                else if (parameters.TryGetValue("BookingToBeModified", out object bookingToBeModified))
                {
                    BookingToBeExtended = bookingToBeModified;
                }
            }

            var highSeasons = await highSeasonsTask;

            HighSeasons = highSeasons?.ToArray();
        }

        /// <summary>
        /// On new navigation only, proposes the first free window of FixedEffectiveMinTripDuration.
        /// It relies on InitializeAsync having already filled AllBlockedRanges.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (IsExtension)
                {
                    //this check is because if driver has already booked the vehicle and updated the values from server - prevent user from adding some days to the booking
                    var firstNonBlockedRange = GetFirstNonBlockedRange(AllBlockedRanges, FixedEffectiveMinTripDuration, EntityToBeExtendedTo!.Value);
                    if (firstNonBlockedRange.StartDate != EntityToBeExtendedTo) //any extension should pass BookingValidationCommand - start to continue - and because every extension at least 1 day and EntityToBeExtendedTo is your next booking (if exists) so startDate should not be same as EntityToBeExtendedTo
                    {
                        await _pageDialogService.DisplayAlertAsync(CommonResource.dalberex, AppResource.cantExtendAlreadyBooked, CoreResource.ok);
                        await NavigationService.GoBackAsync();
                        return;
                    }

                    // For extensions the times are taken as found, without rounding, because the
                    // start had to equal the current end exactly.
                    SelectedStartTimeSpan = firstNonBlockedRange.StartDate.TimeOfDay;
                    SelectedEndTimeSpan = firstNonBlockedRange.EndDate.TimeOfDay;
                    var startDate = firstNonBlockedRange.StartDate.Date;
                    var endDate = firstNonBlockedRange.EndDate.Date;
                    SelectedTripDates = new Syncfusion.SfCalendar.XForms.SelectionRange(startDate, endDate);
                }
                else
                {
                    // Outside an extension EntityToBeExtendedTo is null, so the search starts at
                    // the current time. The times pass through RoundUp with the five-minute
                    // interval, while the dates come from the unrounded window.
                    var firstNonBlockedRange = GetFirstNonBlockedRange(AllBlockedRanges, FixedEffectiveMinTripDuration, EntityToBeExtendedTo ?? DateTime.Now);
                    SelectedStartTimeSpan = firstNonBlockedRange.StartDate.RoundUp(_minimumTripInterval).TimeOfDay;
                    SelectedEndTimeSpan = firstNonBlockedRange.EndDate.RoundUp(_minimumTripInterval).TimeOfDay;
                    var startDate = firstNonBlockedRange.StartDate.Date;
                    var endDate = firstNonBlockedRange.EndDate.Date;
                    SelectedTripDates = new Syncfusion.SfCalendar.XForms.SelectionRange(startDate, endDate);
                }
            }
        }
        #endregion
    }
}
