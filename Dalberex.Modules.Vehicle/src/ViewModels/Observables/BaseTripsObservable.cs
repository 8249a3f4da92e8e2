/*
 * Wraps a driver's trip as a reactive view model: the constructor copies the trip's fields into
 * change-notifying properties, then derives display values from them. The raw start and end values
 * are parsed into dates, which feed formatted labels, a whole-day duration and address text. A
 * once-per-second clock feeds two countdowns, one to the start date and one to the end date.
 * Derived properties recompute whenever their sources change. Only the two countdown subscriptions
 * are kept, so Dispose must be called to stop the clock.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    /// <summary>
    /// Adds the owner, the pickup and drop-off locations and the driver's total to BaseTrip, plus
    /// read-only properties computed from them and from the inherited trip dates, address and
    /// vehicle summary.
    /// </summary>
    public sealed class BaseTripsObservable : BaseTrip, IDisposable
    {
        #region Properties

        #region Raise Property

        [Reactive] public int TripStatus { get; set; }
        [Reactive] public string OwnerId { get; set; }
        [Reactive] public string OwnerName { get; set; }
        [Reactive] public DeliveryLocation PickUp { get; set; }
        [Reactive] public DeliveryLocation DropOff { get; set; }
        [Reactive] public decimal TotalPayments { get; set; }

        #endregion

        #region ObservableAsPropertyHelper

        [ObservableAsProperty] public DateTime FromDate { get; }
        [ObservableAsProperty] public DateTime ToDate { get; }
        [ObservableAsProperty] public string FromToDate { get; }
        [ObservableAsProperty] public int TripDurationInDays { get; }
        [ObservableAsProperty] public string PickupValue { get; }
        [ObservableAsProperty] public string DropOffValue { get; }
        [ObservableAsProperty] public string OwnerFirstName { get; }
        [ObservableAsProperty] public string TripDuration { get; }
        [ObservableAsProperty] public string From { get; }
        [ObservableAsProperty] public string To { get; }
        [ObservableAsProperty] public string FromTripDuration { get; }
        [ObservableAsProperty] public string ToTripDuration { get; }
        [ObservableAsProperty] public string FromDayMonth { get; }
        [ObservableAsProperty] public string ToDayMonth { get; }

        #endregion

        public TimeSpan ResponseDuration { get; set; }

        /// <summary>
        /// Holds only the two countdown subscriptions, so disposing it stops the per-second clock
        /// and leaves the other derived properties as they are.
        /// </summary>
        private readonly CompositeDisposable _countdowns = new CompositeDisposable();

        #endregion

        #region CTOR

        #region Full CTOR

        /// <summary>
        /// Sets only the status; no derived property is wired here, so each keeps its default
        /// value.
        /// </summary>
        public BaseTripsObservable()
        {
            TripStatus = 0;
        }

        public BaseTripsObservable(TripsDriver driverTrip) : base(driverTrip)
        {
            TripStatus = driverTrip.TripStatus;
            OwnerId = driverTrip.OwnerId;
            OwnerName = driverTrip.OwnerName;
            PickUp = driverTrip.PickUp;
            DropOff = driverTrip.DropOff;
            // The driver's share is what this trip shows as its total payments.
            TotalPayments = driverTrip.DriverTotalAmount;

            var tripFromObs = this.WhenAnyValue(vm => vm.TripFrom);
            var tripToObs = this.WhenAnyValue(vm => vm.TripTo);
            var addressObs = this.WhenAnyValue(vm => vm.Address);
            var ownerNameObs = this.WhenAnyValue(vm => vm.OwnerName);

            // Parses the raw start value with the default date format into a DateTime; FromDate is
            // then observed again, so every start label below follows it.
            _ = tripFromObs
                .Select(tripFrom => new DateTimeHandler(tripFrom,
                    UtilitiesHelperService.DefaultDateFormat, DateFormat.FullDateAndDayName).Date)
                .ToPropertyEx(this, vm => vm.FromDate);
            var fromDateObs = this.WhenAnyValue(vm => vm.FromDate);

            _ = tripToObs
                .Select(tripTo => new DateTimeHandler(tripTo,
                    UtilitiesHelperService.DefaultDateFormat,
                    DateFormat.FullDateAndDayName).Date)
                .ToPropertyEx(this, vm => vm.ToDate);
            var toDateObs = this.WhenAnyValue(vm => vm.ToDate);

            _ = fromDateObs
                .Select(fromDate =>
                    new DateTimeHandler(fromDate, DateFormat.VerificationDateFormat)
                        .Localized)
                .ToPropertyEx(this, vm => vm.From, string.Empty);

            _ = toDateObs
                .Select(toDate =>
                    new DateTimeHandler(toDate, DateFormat.VerificationDateFormat)
                        .Localized)
                .ToPropertyEx(this, vm => vm.To, string.Empty);


            _ = fromDateObs
                .Select(fromDate =>
                    new DateTimeHandler(fromDate, DateFormat.UtilityMonthDayFormat)
                        .Localized)
                .ToPropertyEx(this, vm => vm.FromDayMonth, string.Empty);

            _ = toDateObs
                .Select(toDate =>
                    new DateTimeHandler(toDate, DateFormat.UtilityMonthDayFormat)
                        .Localized)
                .ToPropertyEx(this, vm => vm.ToDayMonth, string.Empty);

            // Rounds the span to whole days with Math.Round's default banker's rounding: 1 Jan
            // 00:00 to 3 Jan 12:00 is 2.5 days and gives 2, while 3.5 days gives 4.
            _ = fromDateObs
                .CombineLatest(toDateObs)
                .Select(changed =>
                    Convert.ToInt32(Math.Round(changed.Second.Subtract(changed.First).TotalDays))).ToPropertyEx(this,
                    vm => vm.TripDurationInDays);

            // Joins start and end in the hour format with a dash; CombineLatest emits nothing
            // until both dates have a value.
            _ = fromDateObs
                .CombineLatest(toDateObs)
                .Select(changed =>
                    $"{new DateTimeHandler(changed.First, DateFormat.HourTimeFormat).Localized}" +
                    $" - {new DateTimeHandler(changed.Second, DateFormat.HourTimeFormat).Localized}")
                .ToPropertyEx(this, vm => vm.FromToDate, string.Empty);

            // Prefers the pickup's own address details; when they are null or empty, it falls back
            // to the shared address as area and city, which shows as ", " if that address is
            // missing too.
            _ = addressObs.CombineLatest(this.WhenAnyValue(vm => vm.PickUp))
                .Select(changed =>
                    !string.IsNullOrEmpty(changed.Second?.AddressDetails)
                        ? changed.Second.AddressDetails
                        : $"{changed.First?.AreaName}, {changed.First?.CityName}").ToPropertyEx(this,
                    vm => vm.PickupValue, string.Empty);

            // Same fallback as the pickup label, applied to the drop-off location.
            _ = addressObs.CombineLatest(this.WhenAnyValue(vm => vm.DropOff))
                .Select(changed =>
                    !string.IsNullOrEmpty(changed.Second?.AddressDetails)
                        ? changed.Second.AddressDetails
                        : $"{changed.First?.AreaName}, {changed.First?.CityName}").ToPropertyEx(this,
                    vm => vm.DropOffValue, string.Empty);

            // Fills the days resource with the rounded count; a missing resource gives an empty
            // format string and so an empty label.
            _ = this.WhenAnyValue(vm => vm.TripDurationInDays)
                .Select(tripDurationInDays =>
                    string.Format(AppResource.days ?? "", tripDurationInDays))
                .ToPropertyEx(this, vm => vm.TripDuration);

            // A timestamp is emitted once per second, so both countdowns refresh every second until
            // the trip is disposed; the first value arrives only after one second, and until then
            // the countdowns stay at their empty initial value.
            IObservable<DateTimeOffset> tenSec = Observable.Interval(TimeSpan.FromSeconds(1))
                .Timestamp().Select(timestamped => timestamped.Timestamp);

            // Each tick compares the clock with the latest start date, so the label changes over
            // time even when the date stays the same.
            tenSec.CombineLatest(fromDateObs)
                .Select(changed =>
                {
                    // Counts from the current local time to midnight at the start of FromDate's
                    // day, so the trip's own time of day is ignored.
                    var totalDays = (changed.Second.Date - changed.First.LocalDateTime).TotalDays;
                    var totalHours = (changed.Second.Date - changed.First.LocalDateTime).TotalHours;

                    // Example: 30 hours left shows 2 days (the ceiling of 1.25); 5.4 hours left
                    // shows 5 hours; once that midnight has passed, the label is empty.
                    return totalDays >= 1
                        ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.days ?? "",
                            $"{Math.Ceiling(totalDays)}"))
                        : totalDays > 0
                            ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.baseHours ?? "",
                                $"{Math.Round(totalHours)}"))
                            : string.Empty;
                })
                .ToPropertyEx(this, vm => vm.FromTripDuration, string.Empty).DisposeWith(_countdowns);

            tenSec.CombineLatest(toDateObs)
                .Select(changed =>
                {
                    var totalDays = (changed.Second.Date - changed.First.LocalDateTime).TotalDays;
                    var totalHours = (changed.Second.Date - changed.First.LocalDateTime).TotalHours;

                    // Same rule as the start countdown, except that once the end date's midnight
                    // has passed it shows a zero-hours label instead of an empty one.
                    return totalDays >= 1
                        ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.days ?? "",
                            Math.Ceiling(totalDays)))
                        : totalDays > 0
                            ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.baseHours ?? "",
                                Math.Round(totalHours)))
                            : NumbersHandler.ConvertToCurrentCulture($"{0} {AppResource.hours}");
                })
                .ToPropertyEx(this, vm => vm.ToTripDuration, string.Empty).DisposeWith(_countdowns);
            // Takes the first space-separated word of the owner name and appends the vehicle's
            // make and model, so an owner "first last" with make and model "M" gives "first M".
            _ = ownerNameObs.CombineLatest(this.WhenAnyValue(vm => vm.VehicleSummary.MakeAndModel))
                .Select(changed => $"{changed.First.Split(' ')[0]} {changed.Second}")
                .ToPropertyEx(this, vm => vm.OwnerFirstName, string.Empty);
        }

        #endregion

        #endregion

        /// <summary>
        /// Stops both countdown timers; the list that made the trip disposes it when it drops it.
        /// </summary>
        public void Dispose() => _countdowns.Dispose();
    }
}
