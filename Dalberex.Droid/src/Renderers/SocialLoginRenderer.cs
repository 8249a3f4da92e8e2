/*
 * Opens the OAuth login screen for the provider named by a ProviderLoginPage and records the
 * signed-in user. On element attach it builds an authenticator for that provider and starts its UI
 * as a new activity. It skips this when a user is already set, the context is not an Activity, or
 * no provider is named. A successful completion stores the token, token secret, user id and screen
 * name on OAuthConfig and runs its success action.
 */
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Dalberex.Configurations;
using Dalberex.Views;

namespace Dalberex.Droid.Renderers
{
    public sealed class SocialLoginRenderer : PageRenderer
    {
        ProviderLoginPage Element => base.Element as ProviderLoginPage;

        public SocialLoginRenderer(Android.Content.Context context) : base(context)
        {

        }

        /// <summary>
        /// Cleared before the first launch, so this renderer starts the login UI at most once, even
        /// if the element changes again or the login is cancelled.
        /// </summary>
        bool _showLogin = true;

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            var provider = Element?.ProviderName;

            if (!_showLogin || OAuthConfig.User != null || !(Context is Android.App.Activity current)
                || string.IsNullOrWhiteSpace(provider))
                return;

            _showLogin = false;
            var authenticator = new OAuthProviderSetting().LoginWithProvider(provider);
            authenticator.Completed += (object sender, AuthenticatorCompletedEventArgs eventArgs) =>
            {
                // A cancelled or failed login does nothing here, and no retry is started.
                if (eventArgs.IsAuthenticated)
                {
                    OAuthConfig.User = new UserDetails
                    {
                        Token = eventArgs.Account.Properties["oauth_token"],
                        TokenSecret = eventArgs.Account.Properties["oauth_token_secret"],
                        UserId = eventArgs.Account.Properties["user_id"],
                        ScreenName = eventArgs.Account.Properties["screen_name"]
                    };

                    OAuthConfig.SuccessfulLoginAction.Invoke();
                }
            };

            var intent = authenticator.GetUI(current);

            current.StartActivity(intent);
        }
    }
}
