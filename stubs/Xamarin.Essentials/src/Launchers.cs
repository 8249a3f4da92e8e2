// Stand-in for Xamarin.Essentials 1.8 (Launcher, PhoneDialer, Share, Clipboard, Browser, Map): each device action is recorded for the host.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Nothing is opened, shared or copied, and CanOpenAsync answers true for any absolute URI,
    /// whereas Essentials asks the platform whether something can handle it.
    /// </summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => CanOpenAsync(new Uri(uri));

        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.IsAbsoluteUri);

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            DeviceCalls.Record($"Launcher.OpenAsync {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            DeviceCalls.Record($"PhoneDialer.Open {number}");
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            DeviceCalls.Record($"Browser.OpenAsync {uri} ({launchMode})");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// This request has no Uri or Subject, unlike the Essentials one, so Text is its only content
    /// and Share requires it.
    /// </summary>
    public class ShareTextRequest
    {
        public ShareTextRequest(string text)
        {
            Text = text;
        }

        public string Title { get; set; }

        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (string.IsNullOrEmpty(request.Text))
            {
                throw new ArgumentException("The Text of the request is empty.");
            }

            DeviceCalls.Record($"Share.RequestAsync {request.Title} {request.Text}".TrimEnd());
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            DeviceCalls.Record($"Clipboard.SetTextAsync {text}");
            return Task.CompletedTask;
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location) => OpenAsync(location, new MapLaunchOptions());

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            return OpenAsync(location.Latitude, location.Longitude, options);
        }

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            DeviceCalls.Record(string.Format(CultureInfo.InvariantCulture, "Map.OpenAsync {0},{1} {2}", latitude, longitude, options?.Name).TrimEnd());
            return Task.CompletedTask;
        }
    }
}
