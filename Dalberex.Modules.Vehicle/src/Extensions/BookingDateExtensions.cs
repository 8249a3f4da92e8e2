/*
 * Classifies a BookingDate as valid, open-start or open-end, and shifts it for flex-day options. A
 * start date counts as unset when it has no value or equals DateTime.MinValue. An end date counts
 * as unset in those cases and also when it equals DateTime.MaxValue. All three predicates use this
 * rule, and AdjustDatesForFlexOptions uses the open-end and open-start checks to decide which
 * dates to move.
 */
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using System.Diagnostics.CodeAnalysis;

namespace Dalberex.Modules.Vehicle.Extensions;

internal static class BookingDateExtensions
{
    /// <summary>
    /// True only for a non-null range that has a set start or a set end, so a range with both dates
    /// unset is invalid. [NotNullWhen(true)] lets callers skip a null check after a true result.
    /// </summary>
    public static bool IsValid([NotNullWhen(true)] this BookingDate? range) =>
        !(range is null)
        && (
            !(!range.StartDate.HasValue || range.StartDate.Value == System.DateTime.MinValue)
            || !(!range.EndDate.HasValue || range.EndDate.Value == System.DateTime.MinValue || range.EndDate.Value == System.DateTime.MaxValue)
        );

    /// <summary>
    /// Open start means the start is unset while the end is a real date.
    /// </summary>
    public static bool IsOpenStart(this Models.Specs.Vehicle.BookingDate range) =>
        (!range.StartDate.HasValue || range.StartDate.Value == System.DateTime.MinValue)
        && (range.EndDate.HasValue && range.EndDate != System.DateTime.MinValue && range.EndDate != System.DateTime.MaxValue);

    /// <summary>
    /// Open end means the end is unset while the start is a real date.
    /// </summary>
    public static bool IsOpenEnd(this Models.Specs.Vehicle.BookingDate range) =>
        (!range.EndDate.HasValue || range.EndDate.Value == System.DateTime.MinValue || range.EndDate.Value == System.DateTime.MaxValue)
        && range.StartDate.HasValue && range.StartDate.Value != System.DateTime.MinValue;

    /// <summary>
    /// Works on a copy, so the passed range is never modified.
    /// </summary>
    public static BookingDate? AdjustDatesForFlexOptions(this BookingDate range, bool flexBefore, bool flexNone, bool flexAfter, int numOfFlexDays)
    {
        // If flexNone is true or all flex options are false, no adjustment is needed
        BookingDate bookingDate = new() { StartDate = range.StartDate, EndDate = range.EndDate };

        if ((!flexBefore && !flexNone && !flexAfter) || flexNone)
        {
            return bookingDate;
        }

        var adjustment = 0;

        // flexBefore is checked first, so when both flexBefore and flexAfter are true the range
        // moves back by numOfFlexDays.
        if (flexBefore)
        {
            adjustment = -numOfFlexDays;
        }
        else if (flexAfter)
        {
            adjustment = numOfFlexDays;
        }

        // Apply the adjustment to the booking date
        if (IsOpenEnd(bookingDate))
        {
            // On a one-sided range only the real date moves, and for an open end that is the
            // start.
            bookingDate.StartDate = bookingDate.StartDate!.Value.AddDays(adjustment);
        }
        else if (IsOpenStart(bookingDate))
        {
            // For an open start, only the end moves.
            bookingDate.EndDate = bookingDate.EndDate!.Value.AddDays(adjustment);
        }
        else
        {
            // Both dates move by the same amount, which keeps the length. For example,
            // numOfFlexDays 3 with flexBefore moves start and end each 3 days earlier. StartDate
            // must have a value here: a range with neither date set reaches this branch, and
            // .Value throws InvalidOperationException.
            bookingDate.StartDate = bookingDate.StartDate!.Value.AddDays(adjustment);
            bookingDate.EndDate = bookingDate.EndDate?.AddDays(adjustment);
        }

        return bookingDate;
    }
}
