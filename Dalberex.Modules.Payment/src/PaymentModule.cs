/*
 * Registers the payment module's pages and popups with Prism's container, pairing each view with
 * its view model under a string key that navigation requests use to find it. The override receives
 * the container registry and makes one registration call per pair; it keeps no state and returns
 * nothing. Because callers navigate by these keys, each key must match the navigating code
 * exactly, so renaming a key or dropping a registration makes navigation to that view fail.
 */
using System.Diagnostics.CodeAnalysis;
using Core.FE.XAM.Modules;
using Dalberex.Modules.Payment.ViewModels;
using Dalberex.Modules.Payment.ViewModels.Driver;
using Dalberex.Modules.Payment.ViewModels.Owner;
using Dalberex.Modules.Payment.ViewModels.Popups;
using Dalberex.Modules.Payment.Views;
using Dalberex.Modules.Payment.Views.Driver;
using Dalberex.Modules.Payment.Views.Owner;
using Dalberex.Modules.Payment.Views.Popups;
using Prism.Ioc;

namespace Dalberex.Modules.Payment
{
    /// <summary>
    /// Sealed, so it cannot be subclassed; its only behavior here is the registration done in
    /// RegisterTypes.
    /// </summary>
    public sealed class PaymentModule : BaseModule
    {
        /// <summary>
        /// Static with a public setter, so any code can replace the value; it starts as "Payment".
        /// </summary>
        public static string ModuleName { get; set; } = "Payment";

        /// <inheritdoc/>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {

            /*** --------------------------- Register PopUps -----------------------------------------------***/
            containerRegistry.RegisterForNavigation<SupportingDocumentsExamplesPopup, SupportingDocumentsExamplesPopupViewModel>("Payment_SupportingDocumentsExamplesPopupViewModel");


            /*** --------------------------- Registration ---------------------------------------------- ***/
            containerRegistry
                .RegisterForNavigation<DrarinoPaymentsPage, DrarinoPaymentsPageViewModel>("Payment_DrarinoPayments");

            containerRegistry
                .RegisterForNavigation<OwnerEarningsPage, OwnerEarningsPageViewModel>("Payment_OwnerEarnings");
            // This key lacks the "Payment_" prefix used by most pages here, so callers must pass
            // "Owner_Incentive" verbatim; the interpolated string has no placeholders and yields
            // that plain literal.
            containerRegistry
                .RegisterForNavigation<OwnerIncentivePage, OwnerIncentivePageViewModel>($"Owner_Incentive");

            // Each transaction kind (payment, driver-side invoice, owner invoice, credit note)
            // gets its own details page and key, so callers choose the page by the kind of record
            // they open.
            containerRegistry
            .RegisterForNavigation<PaymentTransactionDetailsPage, PaymentTransactionDetailsPageViewModel>("Payment_PaymentTransactionDetails");

            containerRegistry
            .RegisterForNavigation<DrarinoInvoiceTransactionDetailsPage, DrarinoInvoiceTransactionDetailsPageViewModel>("Payment_DrarinoInvoiceTransactionDetails");

            containerRegistry
            .RegisterForNavigation<OwnerInvoiceTransactionDetailsPage, OwnerInvoiceTransactionDetailsPageViewModel>("Payment_OwnerInvoiceTransactionDetails");
            containerRegistry
            .RegisterForNavigation<OwnerExpectedEarningsPage, OwnerExpectedEarningsPageViewModel>("Payment_OwnerExpectedEarnings");


            containerRegistry
            .RegisterForNavigation<CreditNoteTransactionDetailsPage, CreditNoteTransactionDetailsPageViewModel>("Payment_CreditNoteTransactionDetails");

            // Driver promotion, referral and promo-code pages follow; each is reached by its own
            // "Payment_" key.
            containerRegistry.RegisterForNavigation<DriverPromotionsAndGiftsPage, DriverPromotionsAndGiftsPageViewModel>("Payment_DriverPromotionsAndGifts");

            containerRegistry.RegisterForNavigation<DriverReferralCodePage, DriverReferralCodePageViewModel>("Payment_DriverReferralCode");
            containerRegistry.RegisterForNavigation<HowInvitesWorkPage, HowInvitesWorkPageViewModel>("Payment_HowInvitesWork");
            containerRegistry.RegisterForNavigation<PastInviteDetailsPage, PastInviteDetailsPageViewModel>("Payment_PastInviteDetails");

            containerRegistry.RegisterForNavigation<PromoDetailsPage, PromoDetailsPageViewModel>("Payment_PromoDetails");
            containerRegistry.RegisterForNavigation<AddPromoCodePage, AddPromoCodePageViewModel>("Payment_AddPromoCode");
            containerRegistry.RegisterForNavigation<PreferredPaymentMethodPage, PreferredPaymentMethodPageViewModel>("Payment_PreferredPaymentMethod");


            // Popups go through the same navigation registration as pages, but these three keys
            // have no "Payment_" prefix and must be used exactly as written, for example
            // "AllPromosPopupString".
            containerRegistry.RegisterForNavigation<AllPromosPopup, AllPromosPopupViewModel>("AllPromosPopupString");
            containerRegistry.RegisterForNavigation<AllPastInvitesPopup, AllPastInvitesPopupViewModel>("AllPastInvitesPopup");
            containerRegistry.RegisterForNavigation<RedeemReferralPopup, RedeemReferralPopupViewModel>("RedeemReferralPopupScreen");
            

            /*** --------------------------- Register PopUps -----------------------------------------------***/
            containerRegistry.RegisterForNavigation<CreditCardChoicePopUp, CreditCardChoicePopUpPageViewModel>($"Payment_CreditCardChoicePopUp");

        }
    }
}
