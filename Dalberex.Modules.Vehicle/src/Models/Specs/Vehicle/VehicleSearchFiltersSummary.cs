/*
 * Read-only summary properties over a vehicle search filter that mark which options are checked
 * and supply text for the location and booking labels. They derive from the filter's PriceRange,
 * Sorting, TransmissionType, CarTypes, YearFrom, YearTo, GpsArea and BookingDates, and from
 * GetNumOfUsedFilters. Under opt-in JSON none of them is serialized, because none carries a
 * JsonProperty attribute.
 */
using System;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Resources;
using Newtonsoft.Json;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed partial class VehicleSearchFilters
    {
        /// <summary>
        /// Car type codes matched against CarTypes by the Is...Checked properties.
        /// </summary>
        private const int SedanShape = 1;
        private const int HatchbackShape = 2;
        private const int SuvShape = 3;
        private const int CrossOverShape = 4;
        private const int CoupeShape = 5;
        private const int MinivanShape = 6;
        private const int VanShape = 7;
        /// <summary>
        /// Number of model years in each bucket, counting back from the current year.
        /// </summary>
        private const int YearBucketSpan = 5;

        public int? MinPrice => PriceRange?.From;

        public int? MaxPrice => PriceRange?.To;

        /// <summary>
        /// Nearest is the default sort, so it does not count as a selection.
        /// </summary>
        public bool HasSortSelected => Sorting != null && Sorting.SortBy != VehicleSortBy.Nearest;

        public bool HasPriceTypeSelected => PriceRange?.IsValid == true;

        /// <summary>
        /// With a valid price range the count must exceed 1; otherwise it only has to exceed 0.
        /// </summary>
        public bool HasAnyOtherFilterSelected => GetNumOfUsedFilters() > (HasPriceTypeSelected ? 1 : 0);

        public bool IsAutomaticChecked => TransmissionType == TransmissionType.Automatic;

        public bool IsStickChecked => TransmissionType == TransmissionType.Manual;

        public bool IsSedanChecked => CarTypes?.Contains(SedanShape) == true;

        public bool IsHatchbackChecked => CarTypes?.Contains(HatchbackShape) == true;

        public bool IsSuvChecked => CarTypes?.Contains(SuvShape) == true;

        public bool IsCrossOverChecked => CarTypes?.Contains(CrossOverShape) == true;

        public bool IsCoupeChecked => CarTypes?.Contains(CoupeShape) == true;

        public bool IsMinivanChecked => CarTypes?.Contains(MinivanShape) == true;

        public bool IsVanChecked => CarTypes?.Contains(VanShape) == true;

        public bool IsYear1Checked => IsYearBucketChecked(1);

        public bool IsYear2Checked => IsYearBucketChecked(2);

        public bool IsYear3Checked => IsYearBucketChecked(3);

        public bool IsYear4Checked => IsYearBucketChecked(4);

        public bool IsYear5Checked => IsYearBucketChecked(5);

        public bool IsYear6Checked => IsYearBucketChecked(6);

        public string GetLocationSearchText =>
            !string.IsNullOrWhiteSpace(GpsArea?.DetailsShown) ? GpsArea.DetailsShown : AppResource.SearchLocationLabel;

        /// <summary>
        /// Needs both a start and an end; otherwise it shows the booking time label.
        /// </summary>
        public string GetBookingDatesText =>
            BookingDates?.StartDate is { } start && BookingDates.EndDate is { } end
                ? $"{new DateTimeHandler(start, DateFormat.DateTimeShort_ddd_h).Localized} - {new DateTimeHandler(end, DateFormat.DateTimeShort_ddd_h).Localized}"
                : AppResource.BookingTimeLabel;

        public int GetNumberOfSelectedFilters() => GetNumOfUsedFilters();

        /// <summary>
        /// Checks whether the filter's year range overlaps a bucket, treating a missing bound as
        /// open. For the current year Y, bucket 1 spans Y-4 to Y, bucket 2 spans Y-9 to Y-5, and
        /// bucket 6 takes everything up to Y-25. With YearFrom at Y-7 and no YearTo, buckets 1 and
        /// 2 are checked and bucket 3 is not. Because the buckets follow DateTime.Today, they shift
        /// each new year.
        /// </summary>
        private bool IsYearBucketChecked(int bucket)
        {
            if (YearFrom == null && YearTo == null)
            {
                return false;
            }

            var newest = DateTime.Today.Year - (bucket - 1) * YearBucketSpan;
            var oldest = bucket == 6 ? int.MinValue : newest - YearBucketSpan + 1;
            return (YearFrom ?? int.MinValue) <= newest && (YearTo ?? int.MaxValue) >= oldest;
        }
    }
}
