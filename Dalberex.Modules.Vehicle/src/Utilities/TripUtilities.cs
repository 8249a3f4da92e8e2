/*
 * Turns fuel tank levels into localized names, as extension methods on a nullable enum or a
 * nullable integer code. The integer overload parses its underlying value and calls the enum
 * overload.
 */
using System.Globalization;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.Utilities
{
    public static class TripUtilities
    {
        public static string GetFuelLevelName(this FuelTankLevel? fuelTankLevel)
        {
            // Null or any value not listed yields null, so callers must handle a missing name.
            return fuelTankLevel switch
            {
                FuelTankLevel.EmptyTank => AppResource.emptyTank,
                FuelTankLevel.FullTank => AppResource.fullTank,
                FuelTankLevel.HalfTank => AppResource.halfTank,
                FuelTankLevel.QuarterTank => AppResource.quarterTank,
                FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                _ => null
            };
        }

        public static string GetFuelLevelName(this int? fuelTankLevel)
        {
            // A null input or a number that matches no defined level returns null instead of
            // throwing.
            if (fuelTankLevel != null)
                return EnumsNET.Enums.TryParse(fuelTankLevel.Value.ToString(CultureInfo.InvariantCulture),
                    false, out FuelTankLevel result, EnumsNET.EnumFormat.UnderlyingValue)
                    ? GetFuelLevelName(result)
                    : null;
            return null;
        }
    }
}
