/*
 * Central list of fixed document and video addresses. It holds two rental agreement PDFs, a
 * deposit document, and terms, supplementary, privacy and insurance pages that each come as an En
 * and an Ar constant, plus two video links.
 */
namespace Dalberex.Common.Constants
{
    public static class Urls
    {
        /// <summary>
        /// Most addresses here use plain http on port 60 of one host. The deposit document instead
        /// uses https on a different host.
        /// </summary>
        public const string StandardRentalAgreement = "http://mobileapp.vehiclerental.example:60/DALBEREX-DOC-RA-DALBEREX-new.pdf";
        public const string PersonalRentalAgreement = "http://mobileapp.vehiclerental.example:60/DALBEREX-DOC-RA-PERS-new.pdf";
        public const string DepositOfTrust = "https://files.vehiclerental.example/content/Docs/Deposit_of_Trust.pdf";
        /// <summary>
        /// Each localized page is a pair differing only by the En or Ar suffix, so supporting
        /// another language means adding a constant for every page.
        /// </summary>
        public const string TermsAndConditionsEn = "http://mobileapp.vehiclerental.example:60/Terms_Conditons_En.htm";
        public const string TermsAndConditionsAr = "http://mobileapp.vehiclerental.example:60/Terms_Conditions_Ar.htm";
        public const string RenterSupplementaryEn = "http://mobileapp.vehiclerental.example:60/Renter_Suplementary_En.htm";
        public const string RenterSupplementaryAr = "http://mobileapp.vehiclerental.example:60/Renter_Suplementary_Ar.htm";
        public const string OwnerSupplementaryEn = "http://mobileapp.vehiclerental.example:60/Owner_Suplementary_En.htm";
        public const string OwnerSupplementaryAr = "http://mobileapp.vehiclerental.example:60/Owner_Suplementary_Ar.htm";
        public const string PrivacyPolicyEn = "http://mobileapp.vehiclerental.example:60/Privacy_Policy_En.htm";
        public const string PrivacyPolicyAr = "http://mobileapp.vehiclerental.example:60/Privacy_Policy_Ar.htm";
        public const string InsurancePolicyEn = "http://mobileapp.vehiclerental.example:60/Insurance_Policy_En.htm";
        public const string InsurancePolicyAr = "http://mobileapp.vehiclerental.example:60/Insurance_Policy_Ar.htm";
        public const string HowToMakeYourFirstBookingUrl = "https://www.youtube.com/watch?v=dSnwRqdsJJ8";
        public const string HowToBeFeaturedAndEarnMoreUrl = "https://www.youtube.com/watch?v=f2F_oxoptnQ";
    }
}
