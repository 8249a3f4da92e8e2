/*
 * NoSmoking is 0. Its Description contains a space, unlike its name.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum SmokingAllowed
    {
        [Description("No smoking")]
        NoSmoking,
        [Description("Smoking")]
        Smoking,
    }
}
