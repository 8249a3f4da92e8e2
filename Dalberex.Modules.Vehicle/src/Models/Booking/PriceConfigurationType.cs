/*
 * Price adjustment kinds: Boost 0 and Discount 1.
 */
namespace Dalberex.Modules.Vehicle.Models.Booking
{
    public enum PriceConfigurationType
    {
        Boost = 0,
        Discount = 1
    }   
}
