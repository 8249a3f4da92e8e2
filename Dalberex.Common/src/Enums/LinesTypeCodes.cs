using System.ComponentModel;
namespace Dalberex.Common.Enums
{
    /// <summary>
    /// Each Description holds the code string for the line type. Numbers are explicit: None is -1,
    /// and no member takes 10.
    /// </summary>
    public enum LinesTypeCodes
    {
        [Description("NONE")]
        None = -1,
        [Description("RENTAL")]
        Rental = 0,
        [Description("MAINTENANCE")]
        Maintenance = 1,
        [Description("SERVICE")]
        Service = 2,
        [Description("DISCOUNT")]
        Discount = 3,
        [Description("LATEPENALTY")]
        LatePenalty = 4,
        [Description("ROUNDING")]
        Rounding = 5,
        /// <summary>
        /// This is the amount saved, not the value of the discount
        /// </summary>
        [Description("REFERRAL_DISCOUNT")]
        ReferralDiscount = 6,
        /// <summary>
        /// This is the amount saved, not the value of the discount
        /// </summary>
        [Description("PROMO_DISCOUNT")]
        PromoDiscount = 7,
        /// <summary>
        /// The value of the gift. 
        /// </summary>
        [Description("REFERRAL_GIFT")]
        ReferralGift = 8,
        /// <summary>
        /// The value of the gift. 
        /// </summary>
        [Description("PROMO_GIFT")]
        PromoGift = 9,
        /// <summary>
        /// Numbering resumes at 11 after PromoGift = 9.
        /// </summary>
        [Description("KMPACKAGE")]
        KmPackage = 11,
        [Description("CARDELIVERY")]
        CARDELIVERY = 12,
    }
}
