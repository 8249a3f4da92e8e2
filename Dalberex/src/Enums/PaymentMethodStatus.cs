/*
 * Lists the states a payment method can be in.
 */
namespace Dalberex.Enums
{
    public enum PaymentMethodStatus
    {
        Available,
        Pending,
        NeedsExtraSteps,
        Unavailable
    }
}
