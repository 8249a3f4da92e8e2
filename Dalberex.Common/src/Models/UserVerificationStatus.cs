/*
 * Flags for what a user still has to supply, plus a completion percentage for all document steps.
 */
namespace Dalberex.Common.Models
{
    public class UserVerificationStatus
    {
        public bool IsProfileImageRequired { get; set; }
        public bool IsIdentificationDocumentRequired { get; set; }
        public bool IsDriversLicenseRequired { get; set; }
        public bool IsPaymentRequired { get; set; }
        public bool IsExtraDocumentsActionRequired { get; set; }
        /// <summary>
        /// True when any of profile image, ID document, driving licence or payment is required; the
        /// extra-documents flag is not included, so on its own it leaves this false.
        /// </summary>
        public bool IsDocumentsActionRequired => IsProfileImageRequired || IsIdentificationDocumentRequired || IsDriversLicenseRequired || IsPaymentRequired;
        public bool IsExtraAvailable { get; set; }
        public bool IsOwnerOptionalStepCompleted { get; set; }
        public bool IsUserOptionalStepCompleted { get; set; }
        public double AllDocumentsStepCompletedPercent { get; set; }
    }
}
