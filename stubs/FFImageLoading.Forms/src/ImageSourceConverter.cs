// Stand-in for Xamarin.FFImageLoading.Forms 2.4: converts a file name or URL to an ImageSource.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != Uri.UriSchemeFile
                ? ImageSource.FromUri(uri)
                : ImageSource.FromFile(value);
        }
    }
}
