/*
 * Holds two status enums and a set of pure static projection steps for the on-going trip page.
 * Each step takes a tuple of already-combined values and returns one derived value. Trip dates are
 * first reduced by GetLatestDate and GetDateIfEnabled, then flattened. CalculateTripProgressState
 * turns them into a (status, remaining, total, late) tuple, and small accessors and formatters
 * read that tuple for display. Extension data follows a separate path: the raw booking status
 * becomes a TripExtensionStatus, which drives the extension message and the invoice list. The long
 * element in several tuples is never read by these methods; it is only passed through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Utilities;
using JetBrains.Annotations;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    /// <summary>
    /// Coarse trip phase for the page, produced from the detailed OngoingTripTimeStatus by
    /// GetOverallTripTimeStatus.
    /// </summary>
    public enum OverallOngoingTripTimeStatus
    {
        [UsedImplicitly] Before,
        [UsedImplicitly] During,
        [UsedImplicitly] LastDay,
        [UsedImplicitly] After,
        LastDayOfReturn
    }
    /// <summary>
    /// Numeric values are explicit and not in declaration order (Cancelled is 2), so any cast or
    /// stored number must use these values rather than the position.
    /// </summary>
    public enum TripExtensionStatus
    {
        [UsedImplicitly] None = 0,
        [UsedImplicitly] PendingAcceptance = 1,
        [UsedImplicitly] Accepted = 3,
        [UsedImplicitly] Rejected = 4,
        [UsedImplicitly] RequestExpired = 5,
        [UsedImplicitly] PaymentExpired = 6,
        [UsedImplicitly] Paid = 7,
        [UsedImplicitly] PaymentFailed = 8,
        Cancelled = 2
    }
    public sealed partial class OnGoingTripPageViewModel : ReactivePageViewModel
    {
        private static string GetBookingFrom(DriverTripDetails tripDetails)
        {
            return tripDetails?.BookingFrom;
        }

        private static string GetBookingTo(DriverTripDetails tripDetails)
        {
            return tripDetails?.BookingTo;
        }

        private static string GetTripFrom(DriverTripDetails tripDetails)
        {
            return tripDetails?.TripFrom;
        }

        private static string GetTripTo(DriverTripDetails tripDetails)
        {
            return tripDetails?.TripTo;
        }

        /// <summary>
        /// Prefers the second date and falls back to the first, so (a, null) yields a and (a, b)
        /// yields b.
        /// </summary>
        private static DateTime? GetLatestDate((DateTime?, DateTime?) changed)
        {
            return changed.Item2 ?? changed.Item1;
        }

        /// <summary>
        /// True only for the Confirmed status; a null or any other status gives false.
        /// </summary>
        private static bool HasExtendedBookingStatus(int? bookingStatus)
        {
            return bookingStatus == (int)BookingStatus.Confirmed;
        }

        /// <summary>
        /// Yields the date only when the flag is set and a date is present; otherwise null, so a
        /// disabled date is treated like a missing one.
        /// </summary>
        private static DateTime? GetDateIfEnabled((bool, DateTime?) changed)
        {
            if (changed.Item1 && changed.Item2.HasValue)
            {
                return changed.Item2.Value;
            }
            return null;
        }

        /// <summary>
        /// Unnests ((a, b, c, d), n) into (a, b, c, d, n) so CalculateTripProgressState can read
        /// all five values directly.
        /// </summary>
        private static (DateTime?, DateTime?, bool, DateTime?, long) FlattenTripTimeState(((DateTime?, DateTime?, bool, DateTime?), long) changed)
        {
            return (changed.Item1.Item1, changed.Item1.Item2, changed.Item1.Item3, changed.Item1.Item4, changed.Item2);
        }

        /// <summary>
        /// Both of the first two dates are required; if either is missing the result is null.
        /// Downstream accessors then fall back to Before, zero durations and no late time. The long
        /// is not passed to the calculation.
        /// </summary>
        private static (OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)? CalculateTripProgressState((DateTime?, DateTime?, bool, DateTime?, long) changed)
        {
            if (changed.Item1.HasValue && changed.Item2.HasValue)
            {
                return CalculationUtilities.GetOngoingTripProgressState(changed.Item1.Value, changed.Item2.Value, changed.Item3, changed.Item4);
            }
            return null;
        }

        private static OngoingTripTimeStatus GetTripTimeStatus((OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)? tripStatusInfo)
        {
            return tripStatusInfo?.Item1 ?? OngoingTripTimeStatus.Before;
        }

        /// <summary>
        /// LastDayOfMain depends on the flag: when it is set the phase stays During, otherwise it
        /// is LastDay. Both main and extension "during" states collapse to During, and unrecognised
        /// values fall back to Before.
        /// </summary>
        private static OverallOngoingTripTimeStatus GetOverallTripTimeStatus((bool, OngoingTripTimeStatus) changed)
        {
            switch (changed.Item2)
            {
                case OngoingTripTimeStatus.After:
                    return OverallOngoingTripTimeStatus.After;
                case OngoingTripTimeStatus.Before:
                    return OverallOngoingTripTimeStatus.Before;
                case OngoingTripTimeStatus.LastDayOfExtension:
                    return OverallOngoingTripTimeStatus.LastDay;
                case OngoingTripTimeStatus.DuringMain:
                    return OverallOngoingTripTimeStatus.During;
                case OngoingTripTimeStatus.LastDayOfMain:
                    return changed.Item1 ? OverallOngoingTripTimeStatus.During : OverallOngoingTripTimeStatus.LastDay;
                case OngoingTripTimeStatus.DuringExtension:
                    return OverallOngoingTripTimeStatus.During;
                default:
                    return OverallOngoingTripTimeStatus.Before;
            }
        }

        /// <summary>
        /// A null state gives zero remaining time, which the formatters below show as "00:00" with
        /// the hours unit.
        /// </summary>
        private static TimeSpan GetRemainingTripDuration((OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)? tripStatusInfo)
        {
            return tripStatusInfo?.Item2 ?? TimeSpan.Zero;
        }

        private static TimeSpan GetTotalTripDuration((OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)? tripStatusInfo)
        {
            return tripStatusInfo?.Item3 ?? TimeSpan.Zero;
        }

        private static TimeSpan? GetLateDuration((OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)? tripStatusInfo)
        {
            return tripStatusInfo?.Item4;
        }

        private static double GetTotalDays(TimeSpan duration)
        {
            return duration.TotalDays;
        }

        /// <summary>
        /// Any positive duration takes the day branch, even a few minutes. One day is added and the
        /// day component is printed with two digits, so 2 days 5 hours gives "03" and 30 minutes
        /// gives "01". Only zero or negative durations reach the hh:mm branch. Digits are then
        /// converted to the current culture's numerals.
        /// </summary>
        private static string FormatRemainingTripDuration(TimeSpan remainingTripDuration)
        {
            if (remainingTripDuration.TotalDays > 0d)
            {
                return NumbersHandler.ConvertToCurrentCulture(remainingTripDuration.Add(new TimeSpan(1, 0, 0, 0)).ToString("dd", CultureInfo.InvariantCulture));
            }
            return NumbersHandler.ConvertToCurrentCulture(remainingTripDuration.ToString("hh\\:mm", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Uses the same TotalDays &gt; 0 test as FormatRemainingTripDuration, so the unit always
        /// matches the number format; the two tests must change together.
        /// </summary>
        private static string GetRemainingTripDurationUnit(TimeSpan remainingTripDuration)
        {
            return remainingTripDuration.TotalDays > 0d ? AppResource.daysLeft : AppResource.hoursLeft;
        }

        /// <summary>
        /// Elapsed fraction = (total days − remaining days) / total days, e.g. total 10, remaining
        /// 4 gives 0.6. A zero total, or remaining at or above total, gives 0 and avoids dividing
        /// by zero.
        /// </summary>
        private static double CalculateTripProgress((double, TimeSpan) changed)
        {
            return changed.Item1 != 0d && changed.Item1 > changed.Item2.TotalDays
                ? (changed.Item1 - changed.Item2.TotalDays) / changed.Item1
                : 0d;
        }

        /// <summary>
        /// The drop-off hint always shows on the extension's last day. On the main period's last
        /// day it shows only when the flag is false. After the end, the late-penalty hint is shown
        /// instead.
        /// </summary>
        private static string GetTripStatusHint((OngoingTripTimeStatus, bool) changed)
        {
            switch (changed.Item1)
            {
                case OngoingTripTimeStatus.LastDayOfMain:
                    return changed.Item2 ? null : AppResource.clickBelowToReadDropOffInstruction;
                case OngoingTripTimeStatus.LastDayOfExtension:
                    return AppResource.clickBelowToReadDropOffInstruction;
                case OngoingTripTimeStatus.After:
                    return AppResource.latePenalitiesWillApply;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the After status produces text. Late days are rounded up, so 1.2 days becomes "2"
        /// followed by the localized late-days word, and a missing late duration gives "0".
        /// </summary>
        private static string GetLateDaysText((OngoingTripTimeStatus, bool, TimeSpan?) changed)
        {
            if (changed.Item1 != OngoingTripTimeStatus.After)
            {
                return null;
            }
            var lateDays = changed.Item3?.TotalDays ?? 0d;
            return NumbersHandler.ConvertToCurrentCulture(string.Format("{0} {1}", Math.Ceiling(lateDays), AppResource.daysLate));
        }

        /// <summary>
        /// Unnests ((status, date), n) into (status, date, n) for IsTripActionHidden.
        /// </summary>
        private static (OngoingTripTimeStatus, DateTime?, long) FlattenTripTimeStatusTick(((OngoingTripTimeStatus, DateTime?), long) changed)
        {
            return (changed.Item1.Item1, changed.Item1.Item2, changed.Item2);
        }

        /// <summary>
        /// The action is visible during the main period, on its last day, and for up to three hours
        /// past the trip end once the status is After. For example, with an end of 18:00 it is
        /// visible at 20:59 and hidden at 21:01. A missing end falls back to MaxValue minus 24
        /// hours, so adding 3 hours cannot overflow and the action stays visible. The comparison
        /// uses local DateTime.Now, so the end date must be in local time.
        /// </summary>
        private static bool IsTripActionHidden((OngoingTripTimeStatus, DateTime?, long) changed)
        {
            switch (changed.Item1)
            {
                case OngoingTripTimeStatus.Before:
                    return true;
                case OngoingTripTimeStatus.DuringMain:
                    return false;
                case OngoingTripTimeStatus.LastDayOfMain:
                    return false;
                case OngoingTripTimeStatus.DuringExtension:
                    return true;
                case OngoingTripTimeStatus.LastDayOfExtension:
                    return true;
                case OngoingTripTimeStatus.After:
                    var tripEnd = changed.Item2 ?? DateTime.MaxValue.AddHours(-24d);
                    return !(DateTime.Now <= tripEnd.AddHours(3d));
                default:
                    return true;
            }
        }

        /// <summary>
        /// The integer status is cast to the BookingStatus enum. When the flag is set, Rejected,
        /// Cancelled, Expired and unknown or null statuses all report PendingAcceptance; Confirmed
        /// and Pending ignore the flag. For Accepted, a failed payment on the invoices gives
        /// PaymentFailed, and null invoices count as not failed.
        /// </summary>
        private static TripExtensionStatus GetTripExtensionStatus((bool, int?, TransactionInvoices) changed)
        {
            switch ((BookingStatus?)changed.Item2)
            {
                case BookingStatus.Pending:
                    return TripExtensionStatus.PendingAcceptance;
                case BookingStatus.Accepted:
                    return changed.Item3?.IsPaymentFailed() ?? false ? TripExtensionStatus.PaymentFailed : TripExtensionStatus.Accepted;
                case BookingStatus.Rejected:
                    return changed.Item1 ? TripExtensionStatus.PendingAcceptance : TripExtensionStatus.Rejected;
                case BookingStatus.Confirmed:
                    return TripExtensionStatus.Paid;
                case BookingStatus.Cancelled:
                    return changed.Item1 ? TripExtensionStatus.PendingAcceptance : TripExtensionStatus.RequestExpired;
                case BookingStatus.Expired:
                    return changed.Item1 ? TripExtensionStatus.PendingAcceptance : TripExtensionStatus.PaymentExpired;
                default:
                    return changed.Item1 ? TripExtensionStatus.PendingAcceptance : TripExtensionStatus.None;
            }
        }

        /// <summary>
        /// Trip invoices come first, then extension invoices, and the extension invoices are
        /// included only when the extension status is Paid. Null invoice objects or null detail
        /// collections contribute nothing. The result is always a new list, empty when both inputs
        /// are null.
        /// </summary>
        private static List<InvoiceDetails> GetTripInvoiceDetails((TransactionInvoices, TripExtensionStatus, TransactionInvoices) changed)
        {
            if (changed.Item1 == null && changed.Item3 == null)
            {
                return new List<InvoiceDetails>();
            }
            IEnumerable<InvoiceDetails> tripInvoices = changed.Item1?.InvoicesDetails;
            if (tripInvoices == null)
            {
                tripInvoices = Enumerable.Empty<InvoiceDetails>();
            }
            IEnumerable<InvoiceDetails> extensionInvoices;
            if (changed.Item2 != TripExtensionStatus.Paid)
            {
                extensionInvoices = Enumerable.Empty<InvoiceDetails>();
            }
            else
            {
                IEnumerable<InvoiceDetails> paidInvoices = changed.Item3?.InvoicesDetails;
                extensionInvoices = paidInvoices ?? Enumerable.Empty<InvoiceDetails>();
            }
            return tripInvoices.Concat(extensionInvoices).ToList();
        }

        private static string FormatTripStartDate(DateTime? tripFrom)
        {
            if (!tripFrom.HasValue)
            {
                return null;
            }
            return FormatTripDate(tripFrom.Value);
        }

        /// <summary>
        /// The end date falls back to the start date when no end is given. A missing start gives
        /// null even if an end exists.
        /// </summary>
        private static string FormatTripEndDate((DateTime?, DateTime?) changed)
        {
            if (!changed.Item1.HasValue)
            {
                return null;
            }
            var tripEnd = changed.Item2 ?? changed.Item1.Value;
            return FormatTripDate(tripEnd);
        }

        /// <summary>
        /// Joins the localized day-month-year text and the localized time text with a single space.
        /// </summary>
        private static string FormatTripDate(DateTime date)
        {
            return new DateTimeHandler(date, DateFormat.DayMonthYear).Localized + " " + new DateTimeHandler(date, DateFormat.Time).Localized;
        }

        private static DateTime? GetExtensionExpiryDate(NormalBookingDriver extensionBookingDetails)
        {
            return extensionBookingDetails?.ExpiryDate;
        }

        /// <summary>
        /// Time from the local now until the date; it goes negative once the date has passed, and
        /// null stays null.
        /// </summary>
        private static TimeSpan? GetTimeUntil((DateTime?, long) changed)
        {
            if (!changed.Item1.HasValue)
            {
                return null;
            }
            return changed.Item1.Value - DateTime.Now;
        }

        /// <summary>
        /// For pending requests, the duration is end minus start, with a missing end read as
        /// MaxValue and a missing start as MinValue. Whole days are floored, and the TimeSpan's
        /// hour, minute and second components fill the rest: 2 days 3 h 15 min gives 2, 3, 15, 0.
        /// The fifth and sixth values are joined with a space as the cost text. Accepted and
        /// PaymentFailed insert the remaining-time TimeSpan into their resource formats. Per
        /// string.Format, a null DefaultThreadCurrentUICulture falls back to the current culture.
        /// </summary>
        private static string GetTripExtensionMessage((TripExtensionStatus, DateTime?, DateTime?, TimeSpan?, decimal?, string) changed)
        {
            switch (changed.Item1)
            {
                case TripExtensionStatus.PendingAcceptance:
                    var requestedDuration = (changed.Item3 ?? DateTime.MaxValue) - (changed.Item2 ?? DateTime.MinValue);
                    var days = checked((int)Math.Floor(requestedDuration.TotalDays));
                    return NumbersHandler.ConvertToCurrentCulture(string.Format(
                        CultureInfo.DefaultThreadCurrentUICulture,
                        AppResource.extReqTimeCost,
                        days,
                        requestedDuration.Hours,
                        requestedDuration.Minutes,
                        requestedDuration.Seconds,
                        string.Format("{0} {1}", changed.Item5, changed.Item6)));
                case TripExtensionStatus.Accepted:
                    return NumbersHandler.ConvertToCurrentCulture(string.Format(CultureInfo.DefaultThreadCurrentUICulture, AppResource.payWithin, changed.Item4));
                case TripExtensionStatus.Rejected:
                    return AppResource.extReqRejected;
                case TripExtensionStatus.RequestExpired:
                    return AppResource.extReqExpired;
                case TripExtensionStatus.PaymentExpired:
                    return AppResource.extReqPaymentExpired;
                case TripExtensionStatus.PaymentFailed:
                    return NumbersHandler.ConvertToCurrentCulture(string.Format(CultureInfo.DefaultThreadCurrentUICulture, AppResource.retryOrChangePaymentWithin, changed.Item4));
                default:
                    return null;
            }
        }

        private static bool IsNotBlank(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        private static bool AreTripDetailsLoaded(TripsDriver trip, DriverTripDetails tripDetails)
        {
            return trip != null && tripDetails != null;
        }

        private static bool IsLocationAvailable(Location locationCoordinates)
        {
            return locationCoordinates != null;
        }

        private static bool IsExtensionPaymentFailed(TripExtensionStatus tripExtensionStatus)
        {
            return tripExtensionStatus == TripExtensionStatus.PaymentFailed;
        }

        private static string GetCreditCardCode(NormalBookingDriver extensionBookingDetails)
        {
            return extensionBookingDetails?.CreditCardCode;
        }

        private static bool IsInvoicePaymentFailed(InvoiceDetails det)
        {
            return det.IsPaymentFailed();
        }

        /// <summary>
        /// Takes the first trip, or null when the list is empty. The response and its Data must be
        /// non-null.
        /// </summary>
        private static TripsDriver GetFirstTrip(BaseResponse<List<TripsDriver>> taskResult)
        {
            return taskResult.Data.FirstOrDefault();
        }

        private static T GetResponseData<T>(BaseResponse<T> taskResult)
        {
            return taskResult.Data;
        }

        private static bool IsTripAvailable(TripsDriver ongoingTrip)
        {
            return ongoingTrip != null;
        }

        private static string GetTripCode(TripsDriver ongoingTrip)
        {
            return ongoingTrip?.TripCode;
        }

        private static string GetVehicleCode(TripsDriver ongoingTrip)
        {
            // Null-propagates through both the trip and its vehicle summary, so either being
            // absent yields null.
            return ongoingTrip?.VehicleSummary?.Code;
        }

        private static string GetOwnerId(TripsDriver ongoingTrip)
        {
            return ongoingTrip?.OwnerId;
        }

        private static string GetBookingCode(DriverTripDetails tripDetails)
        {
            return tripDetails?.BookingCode;
        }

        private static string GetExtendedBookingCode(DriverTripDetails tripDetails)
        {
            // Null when the details or their extended booking are absent, which is how "no
            // extension" appears to callers.
            return tripDetails?.ExtendedBooking?.BookingCode;
        }
    }
}
