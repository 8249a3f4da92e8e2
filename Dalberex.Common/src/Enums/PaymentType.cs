/*
 * Three payment kinds, numbered 0 to 2 in declaration order.
 */
namespace Dalberex.Common.Enums
{
    public enum PaymentType
    {
        TripPayout,
        Payment,
        CreditNote
    }
}
