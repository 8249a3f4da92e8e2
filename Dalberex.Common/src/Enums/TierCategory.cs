/*
 * Tier levels run Bronze 0 to Platinum 3, and None is -1, so default(TierCategory) is Bronze, not
 * None.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum TierCategory
    {
        [Description("None")]
        None = -1,
        [Description("Bronze")]
        Bronze = 0,
        [Description("Silver")]
        Silver = 1,
        [Description("Gold")]
        Gold = 2,
        [Description("Platinum")]
        Platinum = 3
    }
}
