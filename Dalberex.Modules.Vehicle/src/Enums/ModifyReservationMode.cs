/*
 * Reservation stages 0 to 3; NoReservation is 0 and the default.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum ModifyReservationMode
    {
        NoReservation,
        BeforePickup,
        AfterPickup,
        AfterDropOff,
    }
}
