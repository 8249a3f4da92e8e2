/*
 * Plain settable display data for a referral invite card: the user, status and role, day counts
 * and dates, three reward strings, and a detail title with four lines. Unlike PromoCardViewModel
 * it computes nothing, so NumberOfDaysLeft and the strings must be filled in by whoever builds it.
 */
using System;
using Dalberex.Common.Enums;
using Dalberex.Modules.Payment.Enums.Referral;

namespace Dalberex.Modules.Payment.Models.Observables
{
    public class ReferralInviteCardViewModel
    {
        public string UserFullName { get; set; }
        public string ImageUrl { get; set; }
        public ReferralStatus Status { get; set; }
        public DomainUserRole UserRole { get; set; }
        public int NumberOfCompletedDays { get; set; }
        public int NumberOfDaysLeft { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime ClaimedDate { get; set; }
        public string FirstRewardString { get; set; }
        public string SecondRewardString { get; set; }
        public string ThirdRewardString { get; set; }
        public string DetailTitle { get; set; }
        public string LineOne { get; set; }
        public string LineTwo { get; set; }
        public string LineThree { get; set; }
        public string LineFour { get; set; }
    }
}
