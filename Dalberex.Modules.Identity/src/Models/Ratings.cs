/*
 * A paging request for ratings, and the response that holds them, which defaults to an empty
 * array.
 */
using Dalberex.Common.Models.Rating;

namespace Dalberex.Modules.Identity.Models
{
    public class RatingCriteria
    {
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// No bounds checks are made: zero or negative values pass through unchanged.
        /// </summary>
        public static RatingCriteria CreateRatingCriteria(int pageIndex, int pageSize) =>
            new RatingCriteria { PageIndex = pageIndex, PageSize = pageSize };
    }

    public class RatingAndReview
    {
        public Rating[] RatingsAndReviews { get; set; } = new Rating[0];
    }
}
