/*
 * Price display periods; PerDay is 0 and so the default.
 */
namespace Dalberex.Modules.Vehicle.Enums.Filters
{
    public enum PricingPer
    {
        PerDay,
        PerWeek,
        PerMonth
    }
}
