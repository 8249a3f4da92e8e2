/*
 * Numbering starts at 1, so default(InsuranceTier) is 0, which names no member.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum InsuranceTier
    {
        [Description("Standard")]
          Standard = 1,
        [Description("Premium")]
          Premium = 2
    }
}
