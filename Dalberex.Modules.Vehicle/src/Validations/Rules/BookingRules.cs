/*
 * Date-range validation rules for booking calendars: each rule judges a calendar selection against
 * one constraint such as advance notice, minimum or maximum length, blocked schedule or booking
 * ranges, a pending-request limit, license expiry, high-season length or adjacency to an earlier
 * drop-off. The base class supplies shared duration and overlap checks, and its Check treats a
 * null selection as valid so only real selections are judged. Most rules set a ValidationMessage
 * from AppResource in their constructors, and every rule reads its limits from properties the
 * caller fills before checking.
 */
using System;
using System.Linq;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using BlockedRange = Core.FE.XAM.Utilities.SelectionRange;
using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;

namespace Dalberex.Modules.Vehicle.Validations.Rules
{
    public abstract class BookingRangeRule : IValidationRule<SelectionRange>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Subclasses never see a null range, so IsSatisfied can dereference it directly.
        /// </summary>
        public bool Check(SelectionRange value) => value == null || IsSatisfied(value);

        protected abstract bool IsSatisfied(SelectionRange range);

        /// <summary>
        /// Negative when the end precedes the start.
        /// </summary>
        protected static TimeSpan Duration(SelectionRange range) => range.EndDate - range.StartDate;

        /// <summary>
        /// Treats both ranges as half-open: a selection ending at 12:00 and a block starting at
        /// 12:00 do not overlap. A null blocked range never overlaps.
        /// </summary>
        protected static bool Overlaps(SelectionRange range, BlockedRange blocked) =>
            blocked != null && range.StartDate < blocked.EndDate && blocked.StartDate < range.EndDate;

        /// <summary>
        /// A null array counts as no overlap.
        /// </summary>
        protected static bool OverlapsAny(SelectionRange range, BlockedRange[] blocked) =>
            blocked != null && blocked.Any(b => Overlaps(range, b));
    }

    public sealed class IsGreaterThanCurrentTime : BookingRangeRule
    {
        public string OwnerName { get; set; }

        public TimeSpan AdvanceNoticeDuration { get; set; }

        public BlockedRange CurrentTimeBlockedRange { get; set; }

        public IsGreaterThanCurrentTime()
        {
            ValidationMessage = AppResource.ownerMustBeNotified;
        }

        /// <summary>
        /// Start must be at least AdvanceNoticeDuration after the device's local now: with a 2 hour
        /// notice at 10:00, a start at 11:30 fails and 12:00 passes. The selection also must not
        /// overlap CurrentTimeBlockedRange.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) =>
            range.StartDate >= DateTime.Now.Add(AdvanceNoticeDuration) && !Overlaps(range, CurrentTimeBlockedRange);
    }

    public sealed class IsDaysRangeGreaterOrEqualRule : BookingRangeRule
    {
        public TimeSpan MinDuration { get; set; }

        public IsDaysRangeGreaterOrEqualRule()
        {
            ValidationMessage = AppResource.minimumBookingPeriod;
        }

        /// <summary>
        /// With the default MinDuration of zero, any range whose end is not before its start
        /// passes.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) => Duration(range) >= MinDuration;
    }

    public sealed class IsDaysRangeLessOrEqualRule : BookingRangeRule
    {
        public TimeSpan? MaxDuration { get; set; }

        public IsDaysRangeLessOrEqualRule()
        {
            ValidationMessage = AppResource.maximumIs;
        }

        /// <summary>
        /// A null MaxDuration means no upper limit.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) => MaxDuration == null || Duration(range) <= MaxDuration;
    }

    public sealed class IsOwnerScheduleNotViolated : BookingRangeRule
    {
        public string OwnerName { get; set; }

        public BlockedRange[] OwnerScheduleBlockedRanges { get; set; }

        public IsOwnerScheduleNotViolated()
        {
            ValidationMessage = AppResource.suggestAlternativeDates;
        }

        protected override bool IsSatisfied(SelectionRange range) => !OverlapsAny(range, OwnerScheduleBlockedRanges);
    }

    public sealed class IsOwnerBookingsNotViolated : BookingRangeRule
    {
        public BlockedRange[] OwnerBookingsBlockedRanges { get; set; }

        public IsOwnerBookingsNotViolated()
        {
            ValidationMessage = AppResource.cantExtendAlreadyBooked;
        }

        protected override bool IsSatisfied(SelectionRange range) => !OverlapsAny(range, OwnerBookingsBlockedRanges);
    }

    public sealed class IsDriverBookingsNotViolated : BookingRangeRule
    {
        public BlockedRange[] DriverBookingsBlockedRanges { get; set; }

        public IsDriverBookingsNotViolated()
        {
            ValidationMessage = AppResource.suggestAlternativeDates;
        }

        protected override bool IsSatisfied(SelectionRange range) => !OverlapsAny(range, DriverBookingsBlockedRanges);
    }

    public sealed class IsPendingBookingsNotViolated : BookingRangeRule
    {
        public int MaximumNumberOfPendingRequestsForDriverAtATime { get; set; }

        public BlockedRange[] PendingBookingsBlockedRanges { get; set; }

        public IsPendingBookingsNotViolated()
        {
            ValidationMessage = AppResource.suggestAlternativeDates;
        }

        /// <summary>
        /// A limit of zero or less turns the check off. Otherwise the number of pending ranges the
        /// selection overlaps must stay below the limit: with a limit of 2, one overlap passes and
        /// two fail. A null array counts as zero overlaps.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) =>
            MaximumNumberOfPendingRequestsForDriverAtATime <= 0
            || (PendingBookingsBlockedRanges?.Count(b => Overlaps(range, b)) ?? 0) < MaximumNumberOfPendingRequestsForDriverAtATime;
    }

    public sealed class IsLicenseNotViolated : BookingRangeRule
    {
        public BlockedRange LicenseBlockedRange { get; set; }

        public IsLicenseNotViolated()
        {
            ValidationMessage = AppResource.licenseExpired;
        }

        /// <summary>
        /// A null LicenseBlockedRange never blocks a selection.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) => !Overlaps(range, LicenseBlockedRange);
    }

    public sealed class IsLongEnoughForHighSeason : BookingRangeRule
    {
        public HighSeason IntersectedHighSeason { get; set; }

        /// <summary>
        /// Compares fractional days with the season's Duration: a 3.5-day selection against a
        /// Duration of 4 fails, and no intersected season always passes.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) =>
            IntersectedHighSeason == null || Duration(range).TotalDays >= IntersectedHighSeason.Duration;
    }

    public sealed class IsDaysRangeAdjacentToPreviousDates : BookingRangeRule
    {
        public DateTime PickUpDate { get; set; }

        public DateTime DropOffDate { get; set; }

        /// <summary>
        /// The selection must start on DropOffDate's calendar day, at any time of that day, and end
        /// after DropOffDate itself; e.g. with drop-off at 10:00, a start at 08:00 that day passes
        /// if the end is later than 10:00.
        /// </summary>
        protected override bool IsSatisfied(SelectionRange range) => range.StartDate.Date == DropOffDate.Date && range.EndDate > DropOffDate;
    }
}
