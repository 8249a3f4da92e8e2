// Stand-in for Xamarin.FFImageLoading.Svg.Forms 2.4: SvgCachedImage, a CachedImage whose sources are SVG files.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
