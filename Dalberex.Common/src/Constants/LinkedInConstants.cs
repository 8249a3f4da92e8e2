/*
 * LinkedIn OAuth settings. They cover the authorization and access-token endpoints, the requested
 * scope, a web and a custom-scheme redirect, and two client ID and secret pairs. They also give
 * the profile API address and the public profile base address.
 */
namespace Dalberex.Common.Constants
{
    public static class LinkedInConstants
    {
        public const string GraphApi = "https://api.linkedin.com/v2/me";
        public const string ProfileUrl = "https://www.linkedin.com/in/";
        public const string ClientId1 = "YOUR_LINKEDIN_CLIENT_ID_1";
        public const string ClientId2 = "YOUR_LINKEDIN_CLIENT_ID_2";
        public const string ClientSecret1 = "YOUR_LINKEDIN_CLIENT_SECRET_1";
        public const string ClientSecret2 = "YOUR_LINKEDIN_CLIENT_SECRET_2";
        public const string ClientScope = "r_liteprofile";
        public const string AuthorizeUrl = "https://www.linkedin.com/oauth/v2/authorization";
        public const string RedirectUrl = "https://www.vehiclerental.example";
        public const string RedirectUrl2 = "xamarinessentials://";
        public const string AccessTokenUrl = "https://www.linkedin.com/oauth/v2/accessToken";
    }
}
