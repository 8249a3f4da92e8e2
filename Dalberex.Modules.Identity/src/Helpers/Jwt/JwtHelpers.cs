/*
 * Turns raw token claim values into typed role and owner-tier collections. Roles come from text
 * splitting and enum matching, and tiers come from JSON deserialization. Both return an empty
 * collection for null input.
 */
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using EnumsNET;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalberex.Modules.Identity.Helpers.Jwt
{
    public static class JwtHelpers
    {
        public static IEnumerable<UserRole> GetUserRolesFromTokenValue(object roles)
        {
            if (roles is null)
            {
                return Array.Empty<UserRole>();
            }

            // The value is flattened to text and split on commas, so ["A","B"] gives ["A" and
            // "B"], which the trim reduces to A and B. The query is deferred and reruns on each
            // enumeration.
            return roles.ToString()
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Where(singleRole => !string.IsNullOrWhiteSpace(singleRole))
                .Select(singleRole => singleRole.Trim('[', '{', ']', '}', '"', '\r', '\n', ' ', ','))
                .Select(singleRole =>
                {
                    // Case-sensitive match on the member name first, then on its Description text;
                    // tokens matching neither become null and are filtered out.
                    if (EnumsNET.Enums.TryParse(singleRole, false, out UserRole role, EnumFormat.Name))
                    {
                        return role;
                    }
                    else if (EnumsNET.Enums.TryParse(singleRole, false, out role, EnumFormat.Description))
                    {
                        return role;
                    }

                    return default(UserRole?);
                })
                .Where(singleRole => singleRole.HasValue)
                .Cast<UserRole>();
        }

        public static OwnerTier[] GetOwnerTiersFromTokenValue(object ownerTiers)
        {
            if (ownerTiers is null)
            {
                return Array.Empty<OwnerTier>();
            }

            try
            {
                var tiers = JsonConvert.DeserializeObject<OwnerTier[]>(ownerTiers.ToString());
                return tiers ?? Array.Empty<OwnerTier>();
            }
            catch (Exception)
            {
                // Malformed JSON yields an empty array rather than an exception.
                return Array.Empty<OwnerTier>();
            }
        }
    }
}
