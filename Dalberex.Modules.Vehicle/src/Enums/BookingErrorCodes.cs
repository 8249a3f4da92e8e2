/*
 * Holds a booking error number; ReachedMaximumBooking is fixed at 215.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum BookingErrorCodes
    {
        ReachedMaximumBooking = 215
    }
}
