/*
 * Computes money and time figures for vehicle trips. CalculateCommission turns the trip's start
 * and end strings into dates, picks a rate and a per-day cost from the insurance choice, and
 * returns the commission. GetOngoingTripProgressState compares the booking window, which an
 * extension can push out, with the local clock. It returns a status plus the remaining, total and
 * overdue times. Neither method keeps any state.
 */
using System;
using System.ComponentModel;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;

namespace Dalberex.Modules.Vehicle.Utilities
{
    public static class CalculationUtilities
    {
        public static double CalculateCommission(InsuranceTier? insuranceTier, bool isStandardInsurance,
            decimal totalAmount, string tripFromString, string tripToString)
        {
            double commissionPercentage = 0;
            double extraCost = 0;
            var tripFrom = new DateTimeHandler(tripFromString, Core.FE.XAM.Enums.DateFormat.DateTimeFormat,
                Core.FE.XAM.Enums.DateFormat.DataFormat).Date;
            var tripTo = new DateTimeHandler(tripToString, Core.FE.XAM.Enums.DateFormat.DateTimeFormat,
                Core.FE.XAM.Enums.DateFormat.DataFormat).Date;
            // The day count can be fractional, and it is negative if the end comes before the
            // start, which turns the per-day cost into an addition.
            double numberOfDays = (tripTo - tripFrom).TotalDays;
            // Non-standard insurance takes 20% of the total with no per-day deduction, whatever
            // the tier.
            if (!isStandardInsurance)
            {
                commissionPercentage = 20.0 / 100;
            }
            else if (insuranceTier != null)
                switch (insuranceTier)
                {
                    // Example: a total of 1000 over 2 days gives 0.35*1000 - 2*90 = 170.
                    case InsuranceTier.Standard:
                        commissionPercentage = 35.0 / 100;
                        extraCost = numberOfDays * 90;
                        break;
                    // The same total and days give 0.475*1000 - 2*120 = 235.
                    case InsuranceTier.Premium:
                        commissionPercentage = 47.5 / 100;
                        extraCost = numberOfDays * 120;
                        break;
                    default:
                        throw new InvalidEnumArgumentException(nameof(insuranceTier), (int)insuranceTier.Value,
                            typeof(InsuranceTier));
                }

            // With standard insurance but no tier, both factors stay 0, so the result is 0. The
            // result goes negative when the per-day cost is larger than the percentage share.
            return commissionPercentage * (double)totalAmount - extraCost;
        }

        /// <summary>
        /// The tuple items are the status, the remaining time, the total booked duration, and the
        /// overdue time, which is set only once the effective end has passed.
        /// </summary>
        public static ValueTuple<OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?> GetOngoingTripProgressState(
            DateTime bookFrom,
            DateTime bookTo, bool isExtended, DateTime? extTo)
        {
            var bookToValue = bookTo;
            // An extension replaces the end for every time figure, so extTo must then have a value
            // or reading .Value throws InvalidOperationException.
            if (isExtended)
                bookToValue = extTo.Value;
            var state = new ValueTuple<OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?>(
                OngoingTripTimeStatus.Before, TimeSpan.Zero, TimeSpan.Zero, null);
            var now = DateTime.Now;
            state.Item3 = bookToValue - bookFrom;
            var totalDays = state.Item3.TotalDays;
            var remainingTime = bookToValue - now;
            var remainingDays = remainingTime.TotalDays;
            // Remaining time is clamped to the range from zero to the total: before the trip
            // starts it equals the whole duration, and after the end it is zero.
            if (remainingDays > totalDays)
                state.Item2 = state.Item3;
            else if (remainingDays < 0)
                state.Item2 = TimeSpan.Zero;
            else
                state.Item2 = remainingTime;
            if (now < bookFrom)
                state.Item1 = OngoingTripTimeStatus.Before;
            else if (isExtended)
            {
                if (now < bookToValue)
                {
                    // While the original end is still ahead, the trip counts down against that
                    // original end; the extended statuses apply only after it passes.
                    var diff = bookTo - now;
                    if (diff > TimeSpan.Zero)
                        state.Item1 = diff.TotalDays > 1
                            ? OngoingTripTimeStatus.OngoingCountDown
                            : OngoingTripTimeStatus.NearEnd;
                    else
                        state.Item1 = remainingDays > 1
                            ? OngoingTripTimeStatus.ExtendedCountDown
                            : OngoingTripTimeStatus.NearEndExtended;
                }
                else
                {
                    state.Item1 = OngoingTripTimeStatus.After;
                    state.Item4 = now - bookToValue;
                }
            }
            else
            {
                if (now < bookTo)
                {
                    // Example: 30 hours left is 1.25 days and gives OngoingCountDown, while 20
                    // hours left gives NearEnd.
                    state.Item1 = remainingDays > 1
                        ? OngoingTripTimeStatus.OngoingCountDown
                        : OngoingTripTimeStatus.NearEnd;
                }
                else
                {
                    state.Item1 = OngoingTripTimeStatus.After;
                    state.Item4 = now - bookToValue;
                }
            }

            return state;
        }
    }
}
