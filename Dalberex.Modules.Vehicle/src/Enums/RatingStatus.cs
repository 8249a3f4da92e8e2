/*
 * Star ratings whose values equal the star count, 1 to 5; the default 0 matches no member.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum RatingStatus
    {
        [Description("One")]
        One = 1,
        [Description("Two")]
        Two = 2,
        [Description("Three")]
        Three = 3,
        [Description("Four")]
        Four = 4,
        [Description("Five")]
        Five = 5
    }    
}
