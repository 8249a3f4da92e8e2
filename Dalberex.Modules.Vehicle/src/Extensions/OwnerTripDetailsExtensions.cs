/*
 * Decides whether an owner trip has been extended. That requires a non-blank extended booking
 * code, a confirmed extended booking, a non-blank extended trip code and a non-null extended trip.
 */
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;

namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class OwnerTripDetailsExtensions
    {
        public static bool IsExtended(this OwnerTripDetails ownerTripDetails)
        {
            // The booking-code check runs first, so ExtendedBooking is read only when a code is
            // present.
            return !string.IsNullOrWhiteSpace(ownerTripDetails.ExtendedBookingCode)
                && ownerTripDetails.ExtendedBooking.BookingStatus == (int)Enums.BookingStatus.Confirmed
                && !string.IsNullOrWhiteSpace(ownerTripDetails.ExtendedTripCode)
                && ownerTripDetails.ExtendedTrip is not null;
        }
    }
}
