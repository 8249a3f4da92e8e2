/*
 * Builds the calendar selection range for a booking. The range runs from BookFrom to BookTo and
 * widens to the trip summary's TripFrom or TripTo when DateTimeHandler parses them to dates
 * outside it. It returns null for a null booking or default dates. Example: booked day 10 to day
 * 12, with a trip starting day 9, gives day 9 to day 12.
 */
using System;
using Core.FE.XAM.Utilities;

namespace Dalberex.Common.Models.Booking
{
    public abstract partial class BaseBooking
    {
        public static SelectionRange GetSelectionRangeForBooking(BaseBooking booking)
        {
            if (booking == null || booking.BookFrom == default || booking.BookTo == default)
            {
                return null;
            }

            DateTime start = booking.BookFrom;
            DateTime end = booking.BookTo;
            if (!string.IsNullOrWhiteSpace(booking.TripSummary?.TripFrom) && new DateTimeHandler(booking.TripSummary.TripFrom).Date is DateTime tripFrom && tripFrom < start)
            {
                start = tripFrom;
            }

            if (!string.IsNullOrWhiteSpace(booking.TripSummary?.TripTo) && new DateTimeHandler(booking.TripSummary.TripTo).Date is DateTime tripTo && tripTo > end)
            {
                end = tripTo;
            }

            return new SelectionRange(start, end);
        }
    }
}
