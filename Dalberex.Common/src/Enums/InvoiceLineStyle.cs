/*
 * Display styles for invoice lines, implicitly numbered 0 to 9; Default is 0 and therefore the
 * default value.
 */
namespace Dalberex.Common.Enums
{
    public enum InvoiceLineStyle
    {
        Default,
        BoldKeyValue,
        MediumBoldKeyValue,
        LargeBoldKeyValue,
        StrikeThrough,
        Credit,
        Outstanding,
        Comment,
        ReferralCredit,
        PromoCredit,
    }
}
