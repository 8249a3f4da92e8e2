// Stand-in for Xamarin.Essentials 1.8 (WebAuthenticator): the sign-in completes with DeviceHost.AuthProperties, or is cancelled when the host set none.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorOptions
    {
        public Uri Url { get; set; }

        public Uri CallbackUrl { get; set; }

        public bool PrefersEphemeralWebBrowserSession { get; set; }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult()
        {
        }

        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            foreach (var property in properties)
            {
                Properties[property.Key] = property.Value;
            }
        }

        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Get("access_token");

        public string Get(string key) => Properties.TryGetValue(key, out var value) ? value : null;

        public void Put(string key, string value) => Properties[key] = value;
    }

    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl) =>
            AuthenticateAsync(new WebAuthenticatorOptions { Url = url, CallbackUrl = callbackUrl });

        /// <summary>
        /// No browser is opened and the callback URL is ignored: the result comes back at once, or
        /// as a cancelled task when the host set no properties.
        /// </summary>
        public static Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions)
        {
            var properties = DeviceHost.AuthProperties;
            DeviceCalls.Record($"WebAuthenticator.AuthenticateAsync {webAuthenticatorOptions.Url} {(properties == null ? "cancelled" : "signed in")}");

            return properties == null
                ? Task.FromCanceled<WebAuthenticatorResult>(new System.Threading.CancellationToken(true))
                : Task.FromResult(new WebAuthenticatorResult(properties));
        }
    }
}
