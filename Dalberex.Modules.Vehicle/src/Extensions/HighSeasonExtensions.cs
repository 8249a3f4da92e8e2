/*
 * Tests whether a high season overlaps a given period. It returns false for a null season;
 * otherwise it passes the season's start and end to DateTimeHandler.IsIntersected with the given
 * dates.
 */
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using System;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class HighSeasonExtensions
{
    public static bool IsActive(this HighSeason highSeason, DateTime startDate, DateTime endDate) =>
        highSeason is not null && DateTimeHandler.IsIntersected(highSeason.StartDate, highSeason.EndDate, startDate, endDate);
}
