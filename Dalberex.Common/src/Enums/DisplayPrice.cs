/*
 * Price display modes, numbered 0 to 4; None is the default value.
 */
namespace Dalberex.Common.Enums
{
    public enum DisplayPrice
    {
        None,
        PerDay,
        PerWeek,
        PerMonth,
        Total
    }
}
