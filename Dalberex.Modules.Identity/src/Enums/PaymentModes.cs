/*
 * Payment modes as bit values 5, 6 and 8; the first two share 4.
 */
namespace Dalberex.Modules.Identity.Enums
{
    public enum PaymentModes
    {
        None = 0,
        PreferredPaymentMethod = 1 << 2 | 1 << 0,
        InternationalCreditCard = 1 << 2 | 1 << 1,
        PayNow = 1 << 3,
    }
}
