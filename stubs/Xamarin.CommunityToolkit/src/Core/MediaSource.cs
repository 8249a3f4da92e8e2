// Stand-in for Xamarin.CommunityToolkit 1.x: MediaSource, made from a URI.
using System;

namespace Xamarin.CommunityToolkit.Core
{
    /// <summary>
    /// File paths become URI sources, not the toolkit's file sources.
    /// </summary>
    public sealed class MediaSource
    {
        private MediaSource(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }

        public static MediaSource FromUri(Uri uri) => uri == null ? null : new MediaSource(uri);

        public static implicit operator MediaSource(Uri uri) => FromUri(uri);

        public static implicit operator MediaSource(string source) =>
            string.IsNullOrEmpty(source) ? null : FromUri(new Uri(source, UriKind.RelativeOrAbsolute));

        public override string ToString() => Uri?.ToString();
    }
}
