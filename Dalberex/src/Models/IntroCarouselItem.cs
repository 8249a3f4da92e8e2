/*
 * Holds the title, body text and image name of one intro carousel slide.
 */
namespace Dalberex.Models
{
    public sealed class IntroCarouselItem
    {
        public string ContentTitle { get; set; }

        public string ContentBody { get; set; }

        public string ContentImage { get; set; }
    }
}
