/*
 * Holds a person's marital, profession, study, employment and social-profile details, read from
 * and written to JSON by Newtonsoft.Json. Every member is nullable, so a key missing from the JSON
 * leaves its property null. The key strings must match the serialized data exactly as written.
 */
using Newtonsoft.Json;
using Dalberex.Common.Enums;
using System.Collections.Generic;

namespace Dalberex.Common.Models
{
    /// <summary>
    /// A <see cref="Owner"/>'s and <see cref="Driver"/>'s extra info
    /// </summary>
    public sealed class ExtraInfo
    {
        [JsonProperty("marital_status")]
        public MaritalStatusType? MaritalStatus { get; set; }

        [JsonProperty("profession_status")]
        public ProfessionStatusType? ProfessionStatus { get; set; }

        [JsonProperty("student_institute")]
        public string? StudentInstitute { get; set; }

        [JsonProperty("proof_of_study_document")]
        public string? ProofOfStudyDocument { get; set; }

        [JsonProperty("employment_job_title")]
        public string? EmploymentJobTitle { get; set; }

        [JsonProperty("employment_company")]
        public string? EmploymentCompany { get; set; }

        [JsonProperty("emplyment_hr_letter")]
        public string? EmploymentHrLetter { get; set; }

        /// <summary>
        /// Unlike the other keys, this one is Pascal-cased. The list stays null when the key is
        /// absent. Each entry identifies a platform by enum, by user id or URL, and by a free-form
        /// string.
        /// </summary>
        [JsonProperty("SocialProfiles")]
        public List<SocialProfile>? SocialProfiles { get; set; }

        public sealed class SocialProfile
        {
            [JsonProperty("platform")]
            public SocialMediaPlatformType? Platform { get; set; }

            [JsonProperty("platform_user_id")]
            public string? PlatformUserId { get; set; }

            [JsonProperty("platform_user_url")]
            public string? PlatformUserUrl { get; set; }

            [JsonProperty("platform_string")]
            public string? PlatformString { get; set; }
        }
    }
}
