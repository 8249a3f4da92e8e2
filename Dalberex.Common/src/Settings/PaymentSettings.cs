/*
 * Collects the payment feature's entry names under the "Payment" group; each string field holds
 * the name of an entry, not its value, and EnableMock is never assigned, so it stays false.
 * Related entries come in sets that must be kept together: merchant codes and keys, the channel
 * code with its success and fail URLs, invoice type codes, and refund line codes, categories and
 * descriptions.
 */
namespace Dalberex.Common.Settings
{
    public sealed class PaymentSettings
    {
        public readonly bool EnableMock;

        public readonly string PaymentSettingsGroup = "Payment";

        public readonly string DailyKiloMetersLimit = "DailyKiloMetersLimit";
        /// <summary>
        /// A second, distinct entry name for a kilometre limit; it does not alias
        /// DailyKiloMetersLimit, so readers of one will not see the other.
        /// </summary>
        public readonly string DailyKiloMetersLimit2 = "KilometersLimit";
        /// <summary>
        /// Unlike its neighbours, this entry name differs from the field name and contains a colon,
        /// so it has to be used exactly as written.
        /// </summary>
        public readonly string DefaultPickUpHour = "Booking:DefaultStartHour";
        public readonly string DefaultDropOffHour = "DefaultDropOffHour";
        public readonly string DefaultDropOffMinute = "DefaultDropOffMinute";
        public readonly string DefaultDropOffSecond = "DefaultDropOffSecond";

        /// <summary>
        /// Merchant code and secure key for the FawryPay integration. DalberexMerchantCode keys are
        /// separate entries.
        /// </summary>
        public readonly string FawryPayDalberexMerchantCode = "FawryPayDalberexMerchantCode";
        public readonly string FawryPaySecureKey = "FawryPaySecureKey";

        public readonly string DalberexMerchantCode = "DalberexMerchantCode";
        public readonly string DalberexMerchantSecuredCode = "DalberexMerchantSecuredCode";

        public readonly string FawryPayChannelCode = "FawryPayChannelCode";
        public readonly string FawryPaySuccessUrl = "FawryPaySuccessUrl";
        public readonly string FawryPayFailUrl = "FawryPayFailUrl";

        public readonly string ReferralRewardUserBothCases = "ReferralRewardUserBothCases";

        // Car Delivery
        public readonly string CarDeliveryMinimumDistanceInKm = "CarDeliveryMinimumDistanceInKM";

        // InvoiceType
        public readonly string TrafficFineInvoiceTypeCode = "TrafficFineInvoiceTypeCode";
        public readonly string AccidentInvoiceTypeCode = "AccidentInvoiceTypeCode";
        public readonly string OtherInvoiceTypeCode = "OtherInvoiceTypeCode";

        public readonly string RefundItemLineTypeCode = "RefundItemLineTypeCode";
        public readonly string RefundFeesItemLineTypeCode = "RefundFeesItemLineTypeCode";

        public readonly string RefundItemLineCategoryCode = "RefundItemLineCategoryCode";
        public readonly string RefundFeesItemLineCategoryCode = "RefundFeesItemLineCategoryCode";


        /// <summary>
        /// Despite the Enable prefix this is an entry name string, not a flag; the boolean has to
        /// be read from the entry it names.
        /// </summary>
        public readonly string EnableGenerateDalberexCommission = "EnableGenerateDalberexCommission";
        public readonly string AccidentDalberexFeesFromDriver = "AccidentDalberexFeesFromDriver";

        /// <summary>
        /// Descriptions come in En and Ar pairs; adding a new description means adding both entry
        /// names.
        /// </summary>
        public readonly string RefundItemLineDescriptionEn = "RefundItemLineDescriptionEn";
        public readonly string RefundItemLineDescriptionAr = "RefundItemLineDescriptionAr";

        public readonly string RefundFeesItemLineDescriptionEn = "RefundFeesItemLineDescriptionEn";
        public readonly string RefundFeesItemLineDescriptionAr = "RefundFeesItemLineDescriptionAr";

        public readonly string RefundInvoiceDescriptionEn = "RefundInvoiceDescriptionEn";
        public readonly string RefundInvoiceDescriptionAr = "RefundInvoiceDescriptionAr";

    }
}
