// Stand-in for Xamarin.Auth 1.7: Account, Authenticator and OAuth2Authenticator as the code uses them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account()
            : this(string.Empty, null)
        {
        }

        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public AuthenticatorErrorEventArgs(Exception exception)
            : this(exception.Message)
        {
            Exception = exception;
        }

        public string Message { get; }

        public Exception Exception { get; }
    }

    public abstract class Authenticator
    {
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public bool HasCompleted { get; private set; }

        public bool ShowErrors { get; set; } = true;

        public bool AllowCancel { get; set; } = true;

        public string Title { get; set; }

        public abstract Uri GetInitialUrl();

        public abstract Uri RedirectUrl { get; }

        public void OnSucceeded(Account account)
        {
            if (HasCompleted)
            {
                return;
            }

            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }

        public void OnSucceeded(string username, IDictionary<string, string> accountProperties) =>
            OnSucceeded(new Account(username, accountProperties));

        public void OnCancelled()
        {
            if (HasCompleted)
            {
                return;
            }

            HasCompleted = true;
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        }

        public void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));

        public void OnError(Exception exception) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(exception));
    }

    public class OAuth2Authenticator : Authenticator
    {
        private readonly string _clientId;
        private readonly string _scope;
        private readonly Uri _authorizeUrl;
        private readonly Uri _redirectUrl;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            _clientId = clientId;
            _scope = scope;
            _authorizeUrl = authorizeUrl;
            _redirectUrl = redirectUrl;
        }

        /// <summary>
        /// ClientSecret and AccessTokenUrl are only stored: this stub never posts the returned code
        /// to AccessTokenUrl, unlike Xamarin.Auth, which exchanges it for an access token before
        /// raising Completed.
        /// </summary>
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl)
            : this(clientId, scope, authorizeUrl, redirectUrl)
        {
            ClientSecret = clientSecret;
            AccessTokenUrl = accessTokenUrl;
        }

        public string ClientSecret { get; }

        public Uri AccessTokenUrl { get; }

        public override Uri RedirectUrl => _redirectUrl;

        public override Uri GetInitialUrl()
        {
            // The query carries no state value, unlike Xamarin.Auth, which sends one and checks it
            // when the redirect comes back.
            var query = new Dictionary<string, string>
            {
                { "client_id", _clientId },
                { "redirect_uri", _redirectUrl.AbsoluteUri },
                { "response_type", AccessTokenUrl == null ? "token" : "code" },
                { "scope", _scope }
            };

            var builder = new UriBuilder(_authorizeUrl)
            {
                Query = string.Join("&", query.Select(pair => $"{pair.Key}={Uri.EscapeDataString(pair.Value ?? string.Empty)}"))
            };

            return builder.Uri;
        }
    }
}
