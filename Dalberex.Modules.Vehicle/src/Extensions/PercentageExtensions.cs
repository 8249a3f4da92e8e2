/*
 * Converts a fraction to a percentage by multiplying by 100, so 0.15 becomes about 15, with the
 * usual floating-point rounding error.
 */
namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class PercentageExtensions
    {
        public static double ToPercentage(this double fraction) => fraction * 100;
    }
}
