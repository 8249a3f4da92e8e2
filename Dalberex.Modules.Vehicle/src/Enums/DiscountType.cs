/*
 * Discount choices stored as a byte flags set with values 0, 2 and 4. The percentages exist only
 * in the Description text.
 */
using System;
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    [Flags]
    public enum DiscountType : byte
    {
        [Description("Apply weekly discount (5%)")]
        WeeklyDiscount = 0b_0000_0000,
        [Description("Apply 14 days discount (10%)")]
        FourteenDayDiscount = 0b_0000_0010,
        [Description("Apply monthly discount (15%)")]
        MonthlyDiscount = 0b_0000_0100
    }
}
