/*
 * Holds a single Xamarin.Forms image source for one carousel entry.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Models
{
    public sealed class CarouselImagesModel
    {
        public ImageSource ImageUrl { get; set; }
    }
}
