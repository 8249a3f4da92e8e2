/*
 * Serializable request and response shapes for sign-up, login, token data, version checks, contact
 * messages and social profile links. They are plain property bags with no logic.
 */
using System;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Newtonsoft.Json;
using ReactiveUI;

namespace Dalberex.Modules.Identity.Models
{
    public class SignUpRequest
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string PhoneNumber { get; set; }

        public string CountryCode { get; set; }

        public string UserRole { get; set; }

        public string InvitationReferralCode { get; set; }

        public string TenantCode { get; set; }
    }

    public class SignUpResponse
    {
        public string UserId { get; set; }
    }

    public class LoginRequest
    {
        /// <summary>
        /// The snake_case names match the OAuth2 token request fields. UserCountry below has no
        /// attribute, so under default settings it serializes under its C# name.
        /// </summary>
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        [JsonProperty("grant_type")]
        public string GrantType { get; set; }

        public string UserCountry { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }

    public class TokenData
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CountryCode { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string TenantCode { get; set; }

        public string Language { get; set; }

        public string ClientId { get; set; }

        /// <summary>
        /// These nullable flags let an absent value stay null, which is distinct from false.
        /// </summary>
        public bool? IsEmailVerified { get; set; }

        public bool? IsPhoneNumberVerified { get; set; }

        public bool? IsIdentifyingDocumentAdded { get; set; }

        public NationalIdType? IdentifyingDocumentType { get; set; }

        public VerificationStatus? IdentifyingDocumentVerificationStatus { get; set; }

        public DateTime? TermsAndConditionsAcceptanceDate { get; set; }

        /// <summary>
        /// Both arrays start empty, so a field missing from the JSON leaves them iterable. An
        /// explicit null in the JSON still replaces them under Newtonsoft's default null handling.
        /// </summary>
        public UserRole[] UserRoles { get; set; } = Array.Empty<UserRole>();

        public OwnerTier[] OwnerTiers { get; set; } = Array.Empty<OwnerTier>();
    }

    /// <summary>
    /// Derives from ReactiveObject so bound views see changes. RaiseAndSetIfChanged raises
    /// PropertyChanged only when the new value differs, so setting the same role twice notifies
    /// once.
    /// </summary>
    public class SetUserRoleParameters : ReactiveObject
    {
        private UserRole? _userRole;

        public UserRole? UserRole
        {
            get => _userRole;
            set => this.RaiseAndSetIfChanged(ref _userRole, value);
        }
    }

    /// <summary>
    /// IsLatest and ForceUpdate are separate flags, and each defaults to false when absent from the
    /// JSON.
    /// </summary>
    public class ApplicationVersionResponse
    {
        public bool IsLatest { get; set; }

        public bool ForceUpdate { get; set; }

        public string LatestVersionNumber { get; set; }
    }

    public class ContactUs
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// UserRole is a string here, unlike the UserRole enum arrays in TokenData.
        /// </summary>
        public string UserRole { get; set; }

        public string HostNumber { get; set; }
    }

    public class PriceCategory
    {
        public string CategoryCode { get; set; }

        public string CategoryName { get; set; }
    }

    public class FacebookProfile
    {
        public string Id { get; set; }

        public string Link { get; set; }
    }

    public class LinkedInProfile
    {
        public string Id { get; set; }

        public string VanityName { get; set; }
    }
}
