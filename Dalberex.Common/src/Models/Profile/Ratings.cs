/*
 * Request and result shapes for paging a user's ratings and reviews; the result's array starts
 * empty rather than null.
 */
using Dalberex.Common.Models.Specs;

namespace Dalberex.Common.Models.Profile
{
    public class RatingCriteria
    {
        public string UserId { get; set; }
        public Pagination Pagination { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        /// <summary>
        /// Fills only the page index and size; UserId and Pagination stay null.
        /// </summary>
        public static RatingCriteria CreateRatingCriteria(int pageIndex, int pageSize) =>
            new RatingCriteria { PageIndex = pageIndex, PageSize = pageSize };
    }

    public class RatingAndReview
    {
        public int Count { get; set; }
        public Rating.Rating[] RatingsAndReviews { get; set; } = new Rating.Rating[0];
    }
}
