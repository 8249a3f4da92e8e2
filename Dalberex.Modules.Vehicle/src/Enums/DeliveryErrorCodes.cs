/*
 * Holds one delivery error number, fixed at 343.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum DeliveryErrorCodes
    {
        DeliveryDistanceIsntWithinRange = 343
    }
}
