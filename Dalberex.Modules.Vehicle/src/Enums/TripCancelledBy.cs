/*
 * Who cancelled a trip: Driver 0 or Admin 1.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum TripCancelledBy
    {
        [Description("Driver")]
        Driver,
        [Description("Admin")]
        Admin
    }
}
