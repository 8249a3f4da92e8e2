/*
 * Booking kinds Normal 1 and Extension 2; the default 0 matches neither.
 */
namespace Dalberex.Modules.Vehicle.Models.Booking
{
    public enum BookingType
    {
        Normal = 1,
        Extension = 2
    }   
}
