/*
 * Parses a bearer token without validating its signature or lifetime; malformed input throws.
 */
using System.IdentityModel.Tokens.Jwt;

namespace Dalberex.Modules.Identity.Utilities
{
    public static class JWT
    {
        public static JwtSecurityToken DecodeBearerToken(string token) =>
            new JwtSecurityTokenHandler().ReadJwtToken(token);
    }
}
