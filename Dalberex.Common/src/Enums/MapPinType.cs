/*
 * Map pin styles, implicitly 0 to 2; SDKDefault is the default value.
 */
namespace Dalberex.Common.Enums
{
    public enum MapPinType
    {
        SDKDefault,
        DalberexLocator,
        VehicleSummary,
    }
}
