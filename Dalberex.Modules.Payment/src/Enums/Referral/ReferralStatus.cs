/*
 * Referral states shown on invite cards: pending or activated.
 */
namespace Dalberex.Modules.Payment.Enums.Referral
{
    public enum ReferralStatus
    {
        Pending,
        Activated
    }
}
