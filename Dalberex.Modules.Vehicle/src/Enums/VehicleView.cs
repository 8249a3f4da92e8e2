/*
 * Vehicle views: Interior 0, Exterior 1, General 2.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum VehicleView
    {
        [Description("Interior")]
        Interior,
        [Description("Exterior")]
        Exterior,
        [Description("General")]
        General
    }
}
