/*
 * Card model for a promo, with computed strings that build the reward line from parts.
 * FirstRewardString picks the get or get-up-to resource from RewardType. SecondRewardString
 * formats the amount by promo type, and ThirdRewardString picks free for free days and off
 * otherwise. NumberOfDaysLeft counts whole calendar days to expiry.
 */
using System;
using System.Globalization;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Payment.Enums.Promos;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Resources;

namespace Dalberex.Modules.Payment.Models.Observables
{
    public class PromoCardViewModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public PromoStatus Status { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsOneUserUse { get; set; }
        public int UsageTimes { get; set; }
        public PromoCodeCategory PromoCodeCategory { get; set; }
        public PromoCodeType PromoCodeType { get; set; }
        public decimal RewardAmount { get; set; }
        public string ImageUrl { get; set; }
        public string MaximumAmountOfPromo { get; set; }
        public string Code { get; set; }
        public PromoAmountDetail[] AmountDetails { get; set; }
        public RewardType RewardType { get; set; }

        /// <summary>
        /// Compares dates only: an expiry tomorrow at any hour gives 1, and a past expiry gives 0
        /// rather than a negative count.
        /// </summary>
        public int NumberOfDaysLeft => Math.Max(0, (ExpiryDate.Date - DateTime.Today).Days);

        public string FirstRewardString => RewardType == RewardType.UpTo ? AppResource.rewardGetUpTo : AppResource.rewardGet;

        public string SecondRewardString
        {
            get
            {
                // At most two decimals in invariant culture: 12.50 gives "12.5" and 10 gives "10".
                var amount = RewardAmount.ToString("0.##", CultureInfo.InvariantCulture);

                // Percentage appends "%", and FreeDays fills rewardDays. Every other type, None
                // included, fills rewardEgp; the result then goes through NumbersHandler for the
                // current culture.
                return NumbersHandler.ConvertToCurrentCulture(PromoCodeType switch
                {
                    PromoCodeType.Percentage => amount + "%",
                    PromoCodeType.FreeDays => string.Format(AppResource.rewardDays, amount),
                    _ => string.Format(AppResource.rewardEgp, amount)
                });
            }
        }

        public string ThirdRewardString => PromoCodeType == PromoCodeType.FreeDays ? AppResource.rewardFree : AppResource.rewardOff;
    }
}
