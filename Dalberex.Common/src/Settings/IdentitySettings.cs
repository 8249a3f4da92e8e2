/*
 * Groups the identity feature's settings under the "Identity" group name. Most string fields hold
 * the name of an entry rather than its value. The client id, scope and grant-type fields and the
 * two boolean flags hold literal values that are used directly. The class has no constructor and
 * every field is readonly, so each instance carries the same constants and none can change after
 * creation.
 */
namespace Dalberex.Common.Settings
{
    public sealed class IdentitySettings
    {
        /// <summary>
        /// No initializer or constructor assigns this readonly field, so it is always false.
        /// </summary>
        public readonly bool EnableMock;

        public readonly string IdentitySettingsGroup = "Identity";

        // xamarin
        public readonly string ClientId = "xamarin";

        /// <summary>
        /// Space-separated list of three scopes in the OAuth 2.0 form; offline_access, the standard
        /// scope for obtaining refresh tokens, is held separately in OfflineScope.
        /// </summary>
        public readonly string Scope = "vehicles identity messaging";

        public readonly string OfflineScope = "offline_access";

        public readonly string ClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Standard OAuth 2.0 grant-type values: password for the resource-owner sign-in, and
        /// refresh_token (next field) for renewing an access token.
        /// </summary>
        public readonly string GrantType = "password";

        public readonly string GrantTypeRefreshToken = "refresh_token";

        /// <summary>
        /// Literal flags, not entry names; both are fixed to true.
        /// </summary>
        public readonly bool IsCriminalRecordOptional = true;

        public readonly bool IsResidencyOptional = true;

        public readonly string DefaultCountry = "DefaultCountry";

        public readonly string ContactUsPhoneNumber = "ContactUsPhoneNumber";

        // Social Media Accounts
        public readonly string FacebookId = "Facebook";
        public readonly string InstagramId = "Instagram";
        public readonly string TelegramId = "Telegram";
        public readonly string WhatsAppId = "Whatsapp";

        // Contact us data
        public readonly string WorkingHoursStart = "WorkingHoursStart";
        public readonly string WorkingHoursEnd = "WorkingHoursEnd";

        // whatsApp
        public readonly string WorkingHoursStartWhatsApp = "WorkingHoursStart_WhatsApp";
        public readonly string WorkingHoursEndWhatsApp = "WorkingHoursEnd_WhatsApp";


        public readonly string WorkingDaysStart = "WorkingDaysStart";
        public readonly string WorkingDaysEnd = "WorkingDaysEnd";

        // whatsApp
        public readonly string WorkingDaysStartWhatsApp = "WorkingDaysStart_WhatsApp";
        public readonly string WorkingDaysEndWhatsApp = "WorkingDaysEnd_WhatsApp";
        public readonly string MinRatingsCount = "MinRatingsCount";

        /// <summary>
        /// Many entry names differ from their field names, as here and for the SMS, OTP,
        /// supporting-years and licence-expiry fields, so lookups must go through the field and
        /// never rebuild the name from the identifier.
        /// </summary>
        public readonly string MinimumDriverAge = "MinDriverAge";

        public readonly string MaximumDriverAge = "MaxDriverAge";

        public readonly string DurationDealersAndSubDealersSupportVehiclesAfterManufactureYear = "DealerAndSubDealerSupportingYears";

        public readonly string DurationToBlockReSendSmsInMinutes = "SendSmsBlockIntervalByMinutes";

        public readonly string MaximumNumberOfAllowedForgotPasswordSms = "MaxAllowedForgotPasswordSmsCount";

        public readonly string MaximumNumberOfAllowedVerificationSms = "MaxAllowedVerificationSmsCount";

        public readonly string OtpExpiryDurationInSeconds = "OTPExpiryTimeInSeconds"; 

        public readonly string OtpVerificatorPhoneNumbers = "OTPVerificatorPhoneNumber"; 
        
        public readonly string DalberexAzureBlobBaseUrl = "DalberexAzureBlobBaseURL";

        public readonly string DalberexAzureBlobConnectionString = "DalberexAzureBlobConnectionString";

        public readonly string DalberexAzureBlobContainer = "DalberexAzureBlobContainer";

        public readonly string DalberexAzureBlobIdentityLogicalFolder = "DalberexAzureBlobIdentityLogicalFolder";

        public readonly string DalberexAzureBlobVehicleLogicalFolder = "DalberexAzureBlobVehicleLogicalFolder";
        
        public readonly string GraceDurationAfterVehicleLicenseExpiryInMonths = "LicenseExpiryGracePeriodInMonths";

        public readonly string DurationBeforeLicenseExpiryForNotificationInDays = "DaysBeforeNotifyingLisenceExpirey";
    }
}
