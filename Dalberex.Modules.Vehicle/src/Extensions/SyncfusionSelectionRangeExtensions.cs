/*
 * Interprets a Syncfusion calendar SelectionRange, where DateTime.MinValue marks an unselected
 * date, and converts it into the module's BookingDate.
 */
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Diagnostics.CodeAnalysis;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class SyncfusionSelectionRangeExtensions
{
    /// <summary>
    /// A range is valid when it is non-null and has a start, or has an end that is neither MinValue
    /// nor MaxValue.
    /// </summary>
    public static bool IsValid([NotNullWhen(true)] this SelectionRange? range) =>
        range is not null
        && (range.StartDate != DateTime.MinValue || (range.EndDate != DateTime.MinValue && range.EndDate != DateTime.MaxValue));

    /// <summary>
    /// Unlike the BookingDate version, an end of DateTime.MaxValue still counts as a real end here.
    /// </summary>
    public static bool IsOpenStart(this SelectionRange range) => range.StartDate == DateTime.MinValue && range.EndDate != DateTime.MinValue;

    public static bool IsOpenEnd(this SelectionRange range) => range.StartDate != DateTime.MinValue && range.EndDate == DateTime.MinValue;

    /// <summary>
    /// Copies both dates unchanged, so MinValue arrives in BookingDate as a real value, which the
    /// BookingDate checks also treat as unset. A null range gives null.
    /// </summary>
    [return: NotNullIfNotNull("range")]
    public static BookingDate? ToDalberexBookingDate(this SelectionRange? range) =>
        range is null
            ? null
            : new BookingDate { StartDate = range.StartDate, EndDate = range.EndDate };
}
