/*
 * Maps each external deep-link type string to the user roles it applies to, so a caller can check
 * whether a link is for car owners, drivers or both.
 */
using System.Collections.Generic;
using Dalberex.Common.Enums;

namespace Dalberex
{
    public static class ExternalDeepLinkTypes
    {
        /// <summary>
        /// The three role lists are shared between entries, so all keys mapped to one list point to
        /// the same instance, and changing that list changes every one of them.
        /// </summary>
        private static readonly List<UserRole> _owner = new List<UserRole> { UserRole.CarOwner };
        private static readonly List<UserRole> _driver = new List<UserRole> { UserRole.Driver };
        private static readonly List<UserRole> _both = new List<UserRole> { UserRole.CarOwner, UserRole.Driver };

        /// <summary>
        /// Keys use the default case-sensitive comparer, so "Terms" finds no entry.
        /// </summary>
        public static Dictionary<string, List<UserRole>> RoleMappings { get; } = new Dictionary<string, List<UserRole>>
        {
            { "referral", _driver },
            { "promo", _driver },
            { "get-verified", _both },
            { "add-national-id", _both },
            { "add-criminal-record", _driver },
            { "add-driver-license", _driver },
            { "add-profile-picture", _both },
            { "search", _driver },
            { "list-car", _owner },
            { "view-car", _driver },
            { "terms", _both },
            { "owner-supp", _owner },
            { "driver-supp", _driver },
            { "privacy-policy", _both },
            { "insurance-policy", _both }
        };
    }
}
