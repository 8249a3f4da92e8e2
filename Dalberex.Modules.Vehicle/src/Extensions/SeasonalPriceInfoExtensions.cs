/*
 * A seasonal price is active for a period when it exists, has a PriceType, and its start and end
 * intersect the given start and end dates. Those start and end values are first converted through
 * DateTimeHandler with the FullUTC format.
 */
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Booking;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class SeasonalPriceInfoExtensions
{
    public static bool IsActive([NotNullWhen(true)] this SeasonalPriceInfo seasonalPriceInfo, DateTime startDate, DateTime endDate) =>
        seasonalPriceInfo is not null
        && seasonalPriceInfo.PriceType.HasValue
        && DateTimeHandler.IsIntersected(
            new DateTimeHandler(seasonalPriceInfo.StartDate, Core.FE.XAM.Enums.DateFormat.FullUTC).Date,
            new DateTimeHandler(seasonalPriceInfo.EndDate, Core.FE.XAM.Enums.DateFormat.FullUTC).Date,
            startDate, endDate);
}
