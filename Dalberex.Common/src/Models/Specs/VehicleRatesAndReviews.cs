/*
 * Plain data for one vehicle review: driver name and image, a float rate, review text and a date
 * held as a string.
 */
using Core.FE.XAM.Models;

namespace Dalberex.Common.Models.Specs
{
    public class VehicleRatesAndReviews
    {
        public string Code { get; set; }
        public string DriverName { get; set; }
        public Image DriverImage { get; set; }
        public float Rate { get; set; }
        public string Review { get; set; }
        public string RatingDate { get; set; }
    }
}
