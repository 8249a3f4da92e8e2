/*
 * Fuel levels in quarter steps. Each value from 0 to 4 equals the number of quarters filled, so
 * HalfTank is 2.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum FuelTankLevel
    {
        [Description("EmptyTank")]
        EmptyTank,
        [Description("QuarterTank")]
        QuarterTank,
        [Description("HalfTank")]
        HalfTank,
        [Description("ThreeQuartersTank")]
        ThreeQuartersTank,
        [Description("FullTank")]
        FullTank
    }
}
