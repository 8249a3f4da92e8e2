/*
 * Promo enumerations with explicit integer values, which fix how they convert to and from ints.
 * RewardType chooses between the get and get-up-to wording on promo cards.
 */
namespace Dalberex.Modules.Payment.Enums.Promos
{
    public enum PromoCodeType
    {
        None = 0,
        FixedAmount = 1,
        FixedAmountDuration = 2,
        Percentage = 3,
        FreeDays = 4
    }

    public enum PromoStatus
    {
        None = 0,
        Pending = 1,
        PartiallyConsumed = 2,
        Consumed = 3,
        Cancelled = 4,
        Expired = 5
    }

    public enum PromoCodeCategory
    {
        None = 0
    }

    public enum RewardType
    {
        Fixed,
        UpTo
    }
}
