/*
 * Builds a TokenData from the claims of a JWT payload. Each private getter looks up one claim key,
 * converts the raw value with a small static converter and stores the result in its own field
 * through a null-coalescing assignment, so later calls reuse the stored value instead of reading
 * the payload again. GetTokenData calls every getter once and copies the results into a new
 * TokenData. A missing or unconvertible claim gives null, except roles and owner tiers, which fall
 * back to empty arrays.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Helpers.Jwt;
using Dalberex.Modules.Identity.Models;

namespace Dalberex.Modules.Identity.Utilities
{
    public sealed class TokenDataExtractor
    {
        /// <summary>
        /// Payload read by every getter whose cache field is still null.
        /// </summary>
        private readonly JwtPayload _payload;

        /// <summary>
        /// Cache fields: null means either not read yet or the claim was missing or unconvertible,
        /// and in that case the payload is queried again on the next call.
        /// </summary>
        private string _userId;
        private string _userName;
        private string _firstName;
        private string _lastName;
        private string _email;
        private bool? _isEmailVerified;
        private string _phoneNumber;
        private bool? _isPhoneNumberVerified;
        private string _countryCode;
        private string _tenantCode;
        private string _language;
        private string _clientId;
        private DateTime? _termsAndConditionsAcceptanceDate;
        private bool? _isIdentifyingDocumentAdded;
        private VerificationStatus? _identifyingVerificationStatus;
        private NationalIdType? _identifyingDocumentType;
        private UserRole[] _userRoles;
        private OwnerTier[] _ownerTiers;

        public TokenDataExtractor(JwtPayload jwtPayload) => _payload = jwtPayload;

        /// <summary>
        /// Strings pass through unchanged, other values use their ToString text, and null stays
        /// null.
        /// </summary>
        private static string GetAsString(object o) => o as string ?? o?.ToString();

        /// <summary>
        /// A real bool is returned as is; anything else is compared with "True" ignoring case, so
        /// "true" gives true while "yes", "1" or null give false. A result is therefore never null,
        /// and a present claim is always cached.
        /// </summary>
        private static bool? GetAsBoolean(object o) => o is bool b
            ? b
            : string.Equals(o?.ToString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Parsing is left to JwtHelpers, and its sequence is copied into an array so it can be
        /// cached.
        /// </summary>
        private static UserRole[] GetAsUserRoles(object o) => JwtHelpers.GetUserRolesFromTokenValue(o).ToArray();

        private static OwnerTier[] GetAsOwnerTiers(object o) => JwtHelpers.GetOwnerTiersFromTokenValue(o);

        /// <summary>
        /// Enum.TryParse works on the string form and is case-sensitive here; text it cannot parse,
        /// or a null value, gives null.
        /// </summary>
        private static VerificationStatus? GetAsVerificationStatus(object o) =>
            Enum.TryParse(GetAsString(o), out VerificationStatus verificationStatus) ? verificationStatus : null;

        private static NationalIdType? GetAsIdentifyingDocumentType(object o) =>
            Enum.TryParse(GetAsString(o), out NationalIdType identifyingDocumentType) ? identifyingDocumentType : null;

        /// <summary>
        /// Reads the standard "sub" claim.
        /// </summary>
        private string GetUserId() =>
            _userId ??= _payload.TryGetValue(JwtRegisteredClaimNames.Sub, out object oUserId)
                ? GetAsString(oUserId)
                : null;

        private string GetUserName() =>
            _userName ??= _payload.TryGetValue("preferred_username", out object oUserName)
                ? GetAsString(oUserName)
                : null;

        private string GetFirstName() =>
            _firstName ??= _payload.TryGetValue("name", out object oFirstName)
                ? GetAsString(oFirstName)
                : null;

        private string GetLastName() =>
            _lastName ??= _payload.TryGetValue("last_name", out object oLastName)
                ? GetAsString(oLastName)
                : null;

        private string GetEmail() =>
            _email ??= _payload.TryGetValue(JwtRegisteredClaimNames.Email, out object oEmail)
                ? GetAsString(oEmail)
                : null;

        /// <summary>
        /// Written as an explicit assignment inside ?? because the cached type is a nullable bool;
        /// the claim is cached once found, even when its value is false.
        /// </summary>
        private bool? GetIsEmailVerified() =>
            _isEmailVerified ?? (_isEmailVerified = _payload.TryGetValue("email_verified", out object oIsEmailVerified)
                ? GetAsBoolean(oIsEmailVerified)
                : null);

        private string GetPhoneNumber() =>
            _phoneNumber ??= _payload.TryGetValue("phone_number", out object oPhoneNumber)
                ? GetAsString(oPhoneNumber)
                : null;

        private bool? GetIsPhoneNumberVerified() =>
            _isPhoneNumberVerified ?? (_isPhoneNumberVerified = _payload.TryGetValue("phone_number_verified", out object oIsPhoneNumberVerified)
                ? GetAsBoolean(oIsPhoneNumberVerified)
                : null);

        private string GetCountryCode() =>
            _countryCode ??= _payload.TryGetValue("country_code", out object oCountryCode)
                ? GetAsString(oCountryCode)
                : null;

        private string GetTenantCode() =>
            _tenantCode ??= _payload.TryGetValue("tenant_code", out object oTenantCode)
                ? GetAsString(oTenantCode)
                : null;

        private string GetLanguage() =>
            _language ??= _payload.TryGetValue("language", out object oLanguage)
                ? GetAsString(oLanguage)
                : null;

        private string GetClientId() =>
            _clientId ??= _payload.TryGetValue("client_id", out object oClientId)
                ? GetAsString(oClientId)
                : null;

        /// <summary>
        /// Only text matching the invariant-culture pattern month/day/four-digit year, then
        /// hour:minute:second on a 12-hour clock with an AM/PM designator, is accepted; single- or
        /// double-digit fields both match. AssumeLocal gives the result Local kind. A missing claim
        /// or text that does not match gives null, which is not cached.
        /// </summary>
        private DateTime? GetTermsAndConditionsAcceptanceDate() =>
            _termsAndConditionsAcceptanceDate ?? (_termsAndConditionsAcceptanceDate = _payload.TryGetValue("terms_acceptance_date", out object oTermsAndConditionsAcceptanceDate) 
                && DateTime.TryParseExact(GetAsString(oTermsAndConditionsAcceptanceDate), "M/d/yyyy h:m:s tt", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime date)
                ? date
                : null);

        private bool? GetIsIdentifyingDocumentAdded() =>
            _isIdentifyingDocumentAdded ?? (_isIdentifyingDocumentAdded = _payload.TryGetValue("NationalIdAdded", out object oIsIdentifyingDocumentAdded)
                ? GetAsBoolean(oIsIdentifyingDocumentAdded)
                : null);

        /// <summary>
        /// Unparsable status text gives null, and the lookup is repeated on each call.
        /// </summary>
        private VerificationStatus? GetIdentifyingDocumentVerificationStatus() =>
            _identifyingVerificationStatus ?? (_identifyingVerificationStatus = _payload.TryGetValue("national_id_verification_status", out object oIdentifyingVerificationStatus)
                ? GetAsVerificationStatus(oIdentifyingVerificationStatus)
                : null);

        private NationalIdType? GetIdentifyingDocumentType() =>
            _identifyingDocumentType ?? (_identifyingDocumentType = _payload.TryGetValue("national_id_type", out object oIdentifyingDocumentType)
                ? GetAsIdentifyingDocumentType(oIdentifyingDocumentType)
                : null);

        /// <summary>
        /// A missing claim yields the shared empty array, which is non-null and so is cached like a
        /// parsed result.
        /// </summary>
        private UserRole[] GetUserRoles() =>
            _userRoles ??= _payload.TryGetValue("role", out object oUserRoles)
                ? GetAsUserRoles(oUserRoles)
                : Array.Empty<UserRole>();

        private OwnerTier[] GetOwnerTiers() =>
            _ownerTiers ??= _payload.TryGetValue("owner_tiers", out object oOwnerTiers)
                ? GetAsOwnerTiers(oOwnerTiers)
                : Array.Empty<OwnerTier>();

        /// <summary>
        /// Every call creates a new TokenData, but cached values are reused, so the role and tier
        /// arrays are the same instances across calls.
        /// </summary>
        public TokenData GetTokenData() => new TokenData
        {
            UserId = GetUserId(),
            UserName = GetUserName(),
            FirstName = GetFirstName(),
            LastName = GetLastName(),
            Email = GetEmail(),
            IsEmailVerified = GetIsEmailVerified(),
            PhoneNumber = GetPhoneNumber(),
            IsPhoneNumberVerified = GetIsPhoneNumberVerified(),
            CountryCode = GetCountryCode(),
            TenantCode = GetTenantCode(),
            Language = GetLanguage(),
            ClientId = GetClientId(),
            TermsAndConditionsAcceptanceDate = GetTermsAndConditionsAcceptanceDate(),
            IsIdentifyingDocumentAdded = GetIsIdentifyingDocumentAdded(),
            IdentifyingDocumentVerificationStatus = GetIdentifyingDocumentVerificationStatus(),
            IdentifyingDocumentType = GetIdentifyingDocumentType(),
            UserRoles = GetUserRoles(),
            OwnerTiers = GetOwnerTiers()
        };
    }
}
