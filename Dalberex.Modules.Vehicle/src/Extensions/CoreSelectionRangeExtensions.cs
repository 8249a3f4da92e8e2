/*
 * Tests whether a Core selection range overlaps a given start and end date. It returns false for a
 * null range and otherwise defers to DateTimeHandler.IsIntersected.
 */
using Core.FE.XAM.Utilities;
using System;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class CoreSelectionRangeExtensions
{
    public static bool IsIntersect(this Core.FE.XAM.Utilities.SelectionRange range, DateTime startDate, DateTime endDate) =>
        range is not null && DateTimeHandler.IsIntersected(range.StartDate, range.EndDate, startDate, endDate);
}
