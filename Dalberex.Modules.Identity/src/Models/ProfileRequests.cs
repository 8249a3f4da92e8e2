/*
 * Request bodies for profile updates: extra personal info with social links, and owner and driver
 * registration with identity and licence documents. Dates and images are sent as strings, so
 * whoever fills them sets their format.
 */
using System.Collections.Generic;

namespace Dalberex.Modules.Identity.Models
{
    public class UpdateExtraInfoModel
    {
        /// <summary>
        /// The statuses are int? codes, and null means no value was supplied.
        /// </summary>
        public int? MaritalStatus { get; set; }

        public int? ProfessionStatus { get; set; }

        public string StudentInstitute { get; set; }

        public string ProofOfStudyDocument { get; set; }

        public string EmploymentJobTitle { get; set; }

        public string EmploymentCompany { get; set; }

        public string EmploymentHrLetter { get; set; }

        /// <summary>
        /// Starts as an empty list, so a request with no social links sends an empty list, not
        /// null.
        /// </summary>
        public List<SocialProfile> SocialProfiles { get; set; } = new List<SocialProfile>();

        /// <summary>
        /// Nested, so it is referenced as UpdateExtraInfoModel.SocialProfile; Platform is an int?
        /// code.
        /// </summary>
        public class SocialProfile
        {
            public string PlatformUserId { get; set; }

            public string PlatformUserUrl { get; set; }

            public int? Platform { get; set; }
        }
    }

    public class OwnerRequest
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string FacebookLink { get; set; }

        public string GoogleLink { get; set; }

        public string ImageCode { get; set; }

        public NationalId NationalId { get; set; }
    }

    public class DriverRequest
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public string FacebookLink { get; set; }

        public string GoogleLink { get; set; }

        public string ImageCode { get; set; }

        /// <summary>
        /// Drivers send UpdateNationalId, which adds Type and DateOfBirth to the base NationalId
        /// that owners send.
        /// </summary>
        public UpdateNationalId NationalId { get; set; }

        public DrivingLicense DrivingLicense { get; set; }
    }

    public class NationalId
    {
        public string NationalNumber { get; set; }

        public string FrontImage { get; set; }

        public string BackImage { get; set; }

        public string SelfieImage { get; set; }

        public string CountryCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ExpiryDate { get; set; }
    }

    public class UpdateNationalId : NationalId
    {
        public string Type { get; set; }

        public string DateOfBirth { get; set; }
    }

    /// <summary>
    /// The image fields here end in Code (FrontImageCode), while NationalId uses FrontImage. Under
    /// default settings the JSON keys follow these names.
    /// </summary>
    public class DrivingLicense
    {
        public string Number { get; set; }

        public string FrontImageCode { get; set; }

        public string BackImageCode { get; set; }

        public string SelfieImage { get; set; }

        public string LicenseType { get; set; }

        public string CountryCode { get; set; }

        public string ExpiryDate { get; set; }
    }

    /// <summary>
    /// This class and the three below have no members, so Newtonsoft writes an instance of any of
    /// them as {}.
    /// </summary>
    public class PreRegisterRequest
    {
    }

    public class UpdateUberProfileDetails
    {
    }

    public class Residency
    {
    }

    public class CityArea
    {
    }
}
