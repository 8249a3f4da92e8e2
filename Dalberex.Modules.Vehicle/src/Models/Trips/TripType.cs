/*
 * Trip kinds Normal 1 and Extension 2, the same numbers as BookingType.
 */
namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public enum TripType
    {
        Normal = 1,
        Extension = 2
    }   
}
