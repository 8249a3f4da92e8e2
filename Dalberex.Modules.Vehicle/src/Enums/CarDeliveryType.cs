/*
 * Delivery options 0 to 3. Both is 3, a plain value, since no Flags attribute is declared.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum CarDeliveryType
    {
        None = 0,
        Pickup,
        DropOff,
        Both
    }
}
