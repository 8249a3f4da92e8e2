namespace Dalberex.Common.Constants
{
    public static class FacebookConstants
    {
        public const string AppId = "YOUR_FACEBOOK_APP_ID";
        /// <summary>
        /// Several scopes go in one comma-separated string.
        /// </summary>
        public const string Scopes = "email,user_link"; // user_link, It returns the public link to the person's profile on the Facebook site. The value returned may not be longer than 50 characters. The link will only be returned once the user has authorized the app, and will change according to the user's privacy settings.
        public const string AuthorizeUrl = "https://www.facebook.com/v13.0/dialog/oauth/";
        public const string RedirectUrl = "https://www.facebook.com/connect/login_success.html";
        /// <summary>
        /// This custom-scheme redirect is the alternative to the web redirect above.
        /// </summary>
        public const string RedirectUrl2 = "xamarinessentials://";
    }
}
