// Stand-in for Xamarin.Auth 1.7 (Xamarin.Auth.Presenters): the sign-in screen, run through the Essentials stand-in's WebAuthenticator.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public void Login(Authenticator authenticator)
        {
            Task.Run(async () =>
            {
                try
                {
                    var result = await WebAuthenticator.AuthenticateAsync(authenticator.GetInitialUrl(), authenticator.RedirectUrl);
                    MainThread.BeginInvokeOnMainThread(() => authenticator.OnSucceeded(new Account(string.Empty, result.Properties)));
                }
                catch (TaskCanceledException)
                {
                    MainThread.BeginInvokeOnMainThread(authenticator.OnCancelled);
                }
                catch (Exception exception)
                {
                    MainThread.BeginInvokeOnMainThread(() => authenticator.OnError(exception));
                }
            });
        }
    }
}
