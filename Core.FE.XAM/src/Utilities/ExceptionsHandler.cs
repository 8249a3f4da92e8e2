/*
 * Turns an exception into a response for the user. An unauthorized error ends the session and
 * navigates to login. Any other error shows an alert with a localized title and message, and the
 * app-update business code also opens the store after the alert. Handle starts HandleAsync without
 * awaiting it, and HandleAsync catches everything and writes it to debug output, so reporting
 * never throws back into the caller.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public static class ExceptionsHandler
    {
        /// <summary>
        /// The leading slash makes this an absolute Prism URI, which replaces the whole navigation
        /// stack with the login page.
        /// </summary>
        public const string LoginRoute = "/NavigationPage/Identity_Login";

        /// <summary>
        /// A BusinessException with this ErrorCode gets the updateTheApp message and then opens the
        /// app store.
        /// </summary>
        public const int UpdateAppStoreVersionCode = 160;

        public static void Handle(Exception exception, INavigationService navigationService, IPageDialogService pageDialogService)
        {
            try
            {
                // Not awaited, so the caller continues at once while the alert is shown later.
                _ = HandleAsync(exception, navigationService, pageDialogService);
            }
            catch (Exception unexpected)
            {
                System.Diagnostics.Debug.WriteLine(unexpected);
            }
        }

        private static async Task HandleAsync(Exception exception, INavigationService navigationService, IPageDialogService pageDialogService)
        {
            try
            {
                exception = Unwrap(exception);
                // Cancellation is treated as expected and produces neither a log entry nor an
                // alert.
                if (exception == null || exception is OperationCanceledException)
                {
                    return;
                }

                Console.Error.WriteLine(exception);

                // Without a navigation service, the session still ends but control falls through
                // to the alert, since the login page cannot be reached.
                if (exception is UnauthorizedException)
                {
                    TryResolve<ISessionManager>()?.EndSession();
                    if (navigationService != null)
                    {
                        await navigationService.NavigateAsync(LoginRoute);
                        return;
                    }
                }

                string title = (exception as BusinessException)?.ErrorTitle ?? AppResource.dalberex;
                string message = Message(exception);
                // Prefers the dialog service and otherwise uses the main page's own DisplayAlert;
                // with no application at all, it awaits a completed task and shows nothing.
                await InvokeOnMainThread(() => pageDialogService != null
                    ? pageDialogService.DisplayAlertAsync(title, message, AppResource.ok)
                    : Application.Current?.MainPage?.DisplayAlert(title, message, AppResource.ok) ?? Task.CompletedTask);

                // Awaiting the alert first means the store opens only after the user dismisses it.
                if ((exception as BusinessException)?.ErrorCode == UpdateAppStoreVersionCode)
                {
                    await (TryResolve<INativeService>()?.OpenStore() ?? Task.CompletedTask);
                }
            }
            catch (Exception unexpected)
            {
                System.Diagnostics.Debug.WriteLine(unexpected);
            }
        }

        private static string Message(Exception exception)
        {
            switch (exception)
            {
                case BusinessException business when business.ErrorCode == UpdateAppStoreVersionCode:
                    return AppResource.updateTheApp;
                case BusinessException business:
                    // Looks up a resource named after the code, so ErrorCode 404 reads key
                    // "error404". If the key is missing it uses the exception's own message, and
                    // if that is blank, the generic later-error text.
                    return AppResource.ResourceManager.GetString($"error{business.ErrorCode}", AppResource.Culture)
                           ?? (string.IsNullOrWhiteSpace(business.Message) ? AppResource.laterErrorMessage : business.Message);
                case HttpRequestException _:
                case TimeoutException _:
                    return AppResource.connectionErrorMessage;
                default:
                    return AppResource.laterErrorMessage;
            }
        }

        private static Exception Unwrap(Exception exception)
        {
            // Only aggregates with exactly one inner exception are unwrapped, repeatedly through
            // nested layers. An aggregate with two inner exceptions stays as it is and gets the
            // generic message.
            while (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
            {
                exception = aggregate.InnerExceptions.First();
            }

            return exception;
        }

        private static Task InvokeOnMainThread(Func<Task> action)
        {
            // The completion source lets the caller await work posted to the main thread. Failures
            // inside the posted work are moved onto this task so HandleAsync's catch sees them.
            // The bool result carries no meaning.
            var completion = new TaskCompletionSource<bool>();
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    completion.TrySetResult(true);
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            });
            return completion.Task;
        }

        internal static T TryResolve<T>() where T : class
        {
            try
            {
                // A missing container or a failed resolution returns null, and callers use ?. so
                // the dependent step is simply skipped.
                return ContainerLocator.Container?.Resolve<T>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
