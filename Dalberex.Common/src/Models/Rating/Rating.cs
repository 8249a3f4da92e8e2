/*
 * Plain data for one rating: reviewer name and image, a float score, review text and a date held
 * as a string.
 */
using Core.FE.XAM.Models;

namespace Dalberex.Common.Models.Rating
{
    public class Rating
    {
        public string Code { get; set; }
        public string ReviewerName { get; set; }
        public Image ReviewerImage { get; set; }
        public float Rate { get; set; }
        public string Review { get; set; }
        public string RatingDate { get; set; }
    }
}
