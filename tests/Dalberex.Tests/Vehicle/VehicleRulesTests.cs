/*
 * Exercises the vehicle booking validation rules, the search filter value semantics and the trip
 * display models through xUnit facts. Each rule gets its limits as properties and is then checked
 * against calendar selections built from day offsets off a fixed base day, so most results don't
 * depend on the run date. Facts that read the current clock build their ranges from now or today
 * instead. Each fact creates its own objects; only the base day and the two range helpers are
 * shared.
 */
using System;
using System.Collections.Generic;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Validations.Rules;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Xunit;
using BlockedRange = Core.FE.XAM.Utilities.SelectionRange;
using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;

namespace Dalberex.Tests.Vehicle
{
    public sealed class VehicleRulesTests
    {
        /// <summary>
        /// Offsets in the helpers are whole days, so every range starts and ends at 10:00.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2030, 5, 10, 10, 0, 0);

        private static SelectionRange Range(int fromDay, int toDay) => new SelectionRange(Day.AddDays(fromDay), Day.AddDays(toDay));

        /// <summary>
        /// Builds the same span as Range but as the utility range type that rules take as blocked
        /// periods. The aliases above keep the two SelectionRange classes apart.
        /// </summary>
        private static BlockedRange Blocked(int fromDay, int toDay) => new BlockedRange(Day.AddDays(fromDay), Day.AddDays(toDay));

        [Fact]
        public void DurationRulesCompareTheSelectedLength()
        {
            var min = new IsDaysRangeGreaterOrEqualRule { MinDuration = TimeSpan.FromDays(2) };
            var max = new IsDaysRangeLessOrEqualRule { MaxDuration = TimeSpan.FromDays(5) };
            var noMax = new IsDaysRangeLessOrEqualRule { MaxDuration = null };

            // One day is below the two-day minimum, while exactly two passes, so the minimum is
            // inclusive.
            Assert.False(min.Check(Range(0, 1)));
            Assert.True(min.Check(Range(0, 2)));
            Assert.True(max.Check(Range(0, 5)));
            Assert.False(max.Check(Range(0, 6)));
            // A null MaxDuration leaves the length unbounded.
            Assert.True(noMax.Check(Range(0, 60)));
            // A null selection passes rather than failing.
            Assert.True(min.Check(null));
        }

        [Fact]
        public void BlockedRangesRejectOnlyOverlappingSelections()
        {
            var schedule = new IsOwnerScheduleNotViolated { OwnerScheduleBlockedRanges = new[] { Blocked(3, 5) } };
            var license = new IsLicenseNotViolated { LicenseBlockedRange = Blocked(20, 400) };

            // The block covers days 3 to 5. A selection ending on day 3 or starting on day 5 only
            // touches it and still passes.
            Assert.True(schedule.Check(Range(0, 3)));
            Assert.False(schedule.Check(Range(4, 8)));
            Assert.True(schedule.Check(Range(5, 8)));
            Assert.True(license.Check(Range(0, 19)));
            // Days 10 to 21 cross into the licence block that starts on day 20.
            Assert.False(license.Check(Range(10, 21)));
        }

        [Fact]
        public void PendingRequestsAreLimitedPerOverlappingPeriod()
        {
            var rule = new IsPendingBookingsNotViolated
            {
                MaximumNumberOfPendingRequestsForDriverAtATime = 2,
                PendingBookingsBlockedRanges = new[] { Blocked(0, 2), Blocked(1, 3), Blocked(10, 12) }
            };

            // Days 1 to 2 overlap both the 0–2 and 1–3 pending blocks, reaching the limit of two,
            // so the check fails.
            Assert.False(rule.Check(Range(1, 2)));
            // Days 9 to 11 overlap only the 10–12 block.
            Assert.True(rule.Check(Range(9, 11)));
            // With the maximum left at its default, one overlapping pending block passes.
            Assert.True(new IsPendingBookingsNotViolated { PendingBookingsBlockedRanges = new[] { Blocked(0, 2) } }.Check(Range(0, 2)));
        }

        [Fact]
        public void ExtensionMustContinueFromThePreviousDropOff()
        {
            var rule = new IsDaysRangeAdjacentToPreviousDates { PickUpDate = Day, DropOffDate = Day.AddDays(3) };

            // The previous drop-off is day 3. Starting on day 3 continues the booking, and
            // starting on day 4 leaves a gap.
            Assert.True(rule.Check(Range(3, 5)));
            Assert.False(rule.Check(Range(4, 6)));
        }

        [Fact]
        public void NoticePeriodIsCountedFromNow()
        {
            var rule = new IsGreaterThanCurrentTime { AdvanceNoticeDuration = TimeSpan.FromDays(1) };

            // A start two hours from now falls inside the one-day notice. A start two days out
            // passes.
            Assert.False(rule.Check(new SelectionRange(DateTime.Now.AddHours(2), DateTime.Now.AddDays(3))));
            Assert.True(rule.Check(new SelectionRange(DateTime.Now.AddDays(2), DateTime.Now.AddDays(3))));
        }

        [Fact]
        public void SearchFiltersCompareByValueAndCloneDeeply()
        {
            var filter = new BasicSearchFilter { Price = new Price { From = 100, To = 500 }, MakeCodes = new List<string> { "kia" } };
            var clone = (BasicSearchFilter)filter.Clone();

            Assert.True(filter == clone);
            // Only the clone changes, so MakeCodes isn't shared and == sees the lists differ.
            clone.MakeCodes.Add("bmw");
            Assert.False(filter == clone);
            Assert.True(new Price { From = 1, To = 2 }.IsValid);
            Assert.False(new Price { From = 3, To = 2 }.IsValid);
            Assert.Equal(new Sorting(VehicleSortBy.Rating, Direction.Asc), (Sorting)new Sorting(VehicleSortBy.Rating, Direction.Asc).Clone());
        }

        [Fact]
        public void TripModelsRaiseChangesAndGiveTheBookedRange()
        {
            var trip = new BaseTrip { BookingFrom = "2030-05-10T10:00:00", BookingTo = "2030-05-12T10:00:00" };
            var changed = new List<string>();
            trip.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            trip.TripCode = "T1";
            // Parses the string booking dates; only the date parts are asserted.
            var range = BaseTrip.GetSelectionRangeForBooking(trip);

            Assert.Contains(nameof(BaseTrip.TripCode), changed);
            Assert.Equal(new DateTime(2030, 5, 10), range.StartDate.Date);
            Assert.Equal(new DateTime(2030, 5, 12), range.EndDate.Date);
        }

        [Fact]
        public void DriverTripCardsShowTheStartDayAsFromAndTheEndDayAsTo()
        {
            var trip = new BaseTripsObservable(new TripsDriver { TripFrom = "2030-05-10T10:00:00", TripTo = "2030-05-14T10:00:00" });

            Assert.Equal("May 10", trip.FromDayMonth);
            Assert.Equal("May 14", trip.ToDayMonth);
        }

        [Fact]
        public void AnOngoingDriverTripThatStartedShowsItsPickupRoundedUpToTheHour()
        {
            // The pickup is 9:20 yesterday, so the ongoing trip has started and 10:00 is the next
            // full hour.
            var pickup = DateTime.Today.AddDays(-1).AddHours(9).AddMinutes(20);
            var detail = new DriverTripDetail(new DriverTripDetails { TripStatus = (int)TripStatus.Ongoing, TripFrom = pickup.ToString("s"), TripTo = pickup.AddDays(3).ToString("s") });

            Assert.Contains("10:00", detail.StartTimeFormat);
        }

        [Fact]
        public void ADisposedDriverTripStopsItsCountdownTimers()
        {
            var trip = new BaseTripsObservable(new TripsDriver { TripFrom = DateTime.Today.AddDays(3).ToString("s"), TripTo = DateTime.Today.AddDays(5).ToString("s") });

            ((object)trip as IDisposable)?.Dispose();
            // Gives any timer tick after disposal time to rewrite the duration text before the
            // asserts.
            System.Threading.Thread.Sleep(1500);

            Assert.Equal(string.Empty, trip.FromTripDuration);
            Assert.Equal(string.Empty, trip.ToTripDuration);
        }
    }
}
