/*
 * Holds the signed-in user's account, contact, document-verification and tier details in one
 * mutable object. A new instance has the Guest role, an empty roles array, the first-time flag set
 * and no tier. Login state is not stored but derived from UserId, so clearing that field is what
 * makes IsLoggedIn false.
 */
using System.Collections.Generic;
using Dalberex.Common.Enums;

namespace Dalberex.Common.Models
{
    public class UserSettings
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobilePhoneNumber { get; set; }
        public string CountryCode { get; set; }
        public string UserCountry { get; set; }
        public string Country { get; set; }
        public string ImageUrl { get; set; }
        public string SelectedDialCode { get; set; }
        public string SelectedFlag { get; set; }
        public string FacebookUserId { get; set; }
        public string FacebookUserUrl { get; set; }
        public string LinkedInUserId { get; set; }
        public string LinkedInUserUrl { get; set; }
        public string StudentInstitute { get; set; }
        public string ProofOfStudyDocument { get; set; }
        public string EmploymentJobTitle { get; set; }
        public string EmploymentCompany { get; set; }
        public string EmploymentHrLetter { get; set; }
        /// <summary>
        /// UserRole holds one role, defaulting to Guest, while UserRoles starts as an empty array;
        /// nothing here keeps the two in step.
        /// </summary>
        public UserRole UserRole { get; set; } = UserRole.Guest;
        public UserRole[] UserRoles { get; set; } = new UserRole[0];
        public MaritalStatusType? MaritalStatus { get; set; }
        public ProfessionStatusType? ProfessionStatus { get; set; }
        public NationalIdType IdentificationDocumentType { get; set; }
        public VerificationStatus IdentificationDocumentVerificationStatus { get; set; }
        public VerificationStatus DrivingLicenseStatus { get; set; }
        public VerificationStatus SupportingDocumentStatus { get; set; }
        /// <summary>
        /// Starts true on every new instance and stays so until a caller sets it false.
        /// </summary>
        public bool IsFirstTime { get; set; } = true;
        /// <summary>
        /// Any non-empty UserId counts, even one made only of spaces, because the check is
        /// IsNullOrEmpty rather than IsNullOrWhiteSpace.
        /// </summary>
        public bool IsLoggedIn => !string.IsNullOrEmpty(UserId);
        public bool IsIdentificationSubmitted { get; set; }
        public bool IsIdentificationVerified { get; set; }
        public bool IsDriverLicenseSubmitted { get; set; }
        public bool IsDriverLicenseVerified { get; set; }
        public bool IsSupportingDocumentSubmitted { get; set; }
        public bool IsSupportingDocumentVerified { get; set; }
        public bool IsExtraAvailable { get; set; }
        public bool IsTermsAccepted { get; set; }
        public bool IsChangePasswordRequired { get; set; }
        /// <summary>
        /// Both tiers start at TierCategory.None, while the trip and cancellation counts below
        /// start at zero.
        /// </summary>
        public TierCategory CurrentTier { get; set; } = TierCategory.None;
        public TierCategory NextTier { get; set; } = TierCategory.None;
        public int CompletedTripDays { get; set; }
        public int CompletedTripsCount { get; set; }
        public int CancelledRequests { get; set; }
    }
}
