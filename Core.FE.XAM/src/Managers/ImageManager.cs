/*
 * Turns an image code or URL into a Xamarin.Forms image source or an absolute Uri. Every Image
 * overload reduces the model to its ImageCode, falling back to Url, and then calls the matching
 * string overload. GetImageUri keeps an absolute http or https address as it is; any other text is
 * treated as a path under BaseBlobUrl through GetBlobImageUri. The size argument is passed along
 * but takes no part in building the address. BaseBlobUrl is shared static state and must be set
 * before blob paths can resolve.
 */
using System;
using Core.FE.XAM.Enums;
using Xamarin.Forms;
using Image = Core.FE.XAM.Models.Image;

namespace Core.FE.XAM.Managers
{
    public static class ImageManager
    {
        /// <summary>
        /// Nothing here applies this name on its own; callers pass it in as the placeholder
        /// argument.
        /// </summary>
        public const string DefaultPlaceholder = "placeholder.png";

        /// <summary>
        /// While this is null or whitespace, every blob lookup returns null.
        /// </summary>
        public static string BaseBlobUrl { get; set; }

        public static ImageSource GetImageSource(Image image, string placeholder = null, ImageSize size = ImageSize.Original) =>
            GetImageSource(image?.ImageCode ?? image?.Url, placeholder, size);

        public static ImageSource GetImageSource(string codeOrUrl, string placeholder = null, ImageSize size = ImageSize.Original)
        {
            Uri uri = GetImageUri(codeOrUrl, size);
            // With no Uri, a placeholder gives a file-based source; with no placeholder the result
            // is null, so the view shows nothing.
            return uri != null ? ImageSource.FromUri(uri) : placeholder == null ? null : ImageSource.FromFile(placeholder);
        }

        public static ImageSource GetBlobImageSource(Image image, ImageSize size = ImageSize.Original)
        {
            Uri uri = GetBlobImageUri(image, size);
            return uri == null ? null : ImageSource.FromUri(uri);
        }

        public static Uri GetImageUri(Image image, ImageSize size = ImageSize.Original) =>
            GetImageUri(image?.ImageCode ?? image?.Url, size);

        public static Uri GetImageUri(string codeOrUrl, ImageSize size = ImageSize.Original)
        {
            if (string.IsNullOrWhiteSpace(codeOrUrl))
            {
                return null;
            }

            // Relative text such as "a/b.png" fails the absolute parse, and an absolute address
            // with another scheme, such as file:, also goes to the blob path.
            return Uri.TryCreate(codeOrUrl, UriKind.Absolute, out Uri absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                ? absolute
                : GetBlobImageUri(codeOrUrl, size);
        }

        public static Uri GetBlobImageUri(Image image, ImageSize size = ImageSize.Original) =>
            GetBlobImageUri(image?.ImageCode ?? image?.Url, size);

        public static Uri GetBlobImageUri(string imageCode, ImageSize size = ImageSize.Original)
        {
            if (string.IsNullOrWhiteSpace(imageCode) || string.IsNullOrWhiteSpace(BaseBlobUrl))
            {
                return null;
            }

            // Trimming both sides keeps exactly one slash between the parts: base "B/" with code
            // "/x.png" gives "B/x.png". A result that is not a valid absolute Uri yields null.
            string url = BaseBlobUrl.TrimEnd('/') + "/" + imageCode.TrimStart('/');
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : null;
        }
    }
}
