/*
 * Bundles vehicle filters, paging, sorting and personalization into one search request, and
 * defines value equality over a chosen set of its fields. The constructor fills all four sections,
 * so a new instance has no null top-level section. Equals walks the fields in a fixed order and
 * returns false at the first difference. It ends by comparing the make and model code lists
 * through IsOrderIndependentEqualTo. The IEqualityComparer members wrap it to handle null inputs
 * and hash only the paging fields. ToString serializes the object as JSON, and Copy makes a
 * shallow duplicate.
 */
using System;
using System.Collections.Generic;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Newtonsoft.Json;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    /// <summary>
    /// Implements both equality interfaces on the same type, so any instance can act as a comparer
    /// for other instances as well as compare itself.
    /// </summary>
    public sealed class SearchCriteria : IEqualityComparer<SearchCriteria>, IEquatable<SearchCriteria>
    {
        public VehicleSearchCriteria VehicleSearchCriteria { get; set; }
        public Pagination Pagination { get; set; }
        public Sorting Sorting { get; set; }
        public Personalization Personalization { get; set; }

        public SearchCriteria()
        {
            VehicleSearchCriteria = new VehicleSearchCriteria();
            Pagination = new Pagination();
            Sorting = new Sorting();
            Personalization = new Personalization();
        }

        /// <summary>
        /// MemberwiseClone copies only the top-level references, so the copy shares its
        /// VehicleSearchCriteria, Pagination, Sorting and Personalization objects with the
        /// original. Changing a nested value through either one changes both, while assigning a new
        /// section on the copy leaves the original alone.
        /// </summary>
        public SearchCriteria Copy()
        => (SearchCriteria)MemberwiseClone();

        /// <summary>
        /// Serializes the whole object graph, so the string reflects every public property, not
        /// just the fields Equals compares.
        /// </summary>
        public override string ToString()
        => JsonConvert.SerializeObject(this);

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as both null, or both non-null and
        /// equal by the instance Equals. The class defines no == operator, so == here is a
        /// reference check and does not recurse into Equals.
        /// </summary>
        public bool Equals(SearchCriteria x, SearchCriteria y)
        => x == null && y == null || x != null && y != null && x.Equals(y);

        /// <summary>
        /// Hashes the page number and size, which Equals always compares, so two criteria that
        /// Equals reports as equal hash the same in a dictionary or set.
        /// </summary>
        public int GetHashCode(SearchCriteria obj)
        => obj == null ? 0 : (HashOf(obj.Pagination?.PageNumber) * 397) ^ HashOf(obj.Pagination?.PageSize);

        /// <summary>
        /// Passing a nullable value as object boxes it, so a null page field becomes a null
        /// reference and hashes to 0. For int values 2 and 20, GetHashCode gives (2 * 397) ^ 20 =
        /// 794 ^ 20 = 782, and a null Pagination gives 0 ^ 0 = 0.
        /// </summary>
        private static int HashOf(object value)
        => value == null ? 0 : value.GetHashCode();

        /// <summary>
        /// Each ?. chain yields null as soon as any link is missing. So a side whose chain breaks
        /// early matches only when the other side's chain also ends in null.
        /// </summary>
        public bool Equals(SearchCriteria other)
        {
            // A null other is never equal here, even though the comparer overload above treats two
            // nulls as equal.
            if (other == null) return false;

            if (Pagination?.PageNumber != other.Pagination?.PageNumber)
                return false;

            if (Pagination?.PageSize != other.Pagination?.PageSize)
                return false;

            if (Personalization?.IsFavorite != other.Personalization?.IsFavorite)
                return false;

            if (Sorting?.Direction != other.Sorting?.Direction)
                return false;

            if (Sorting?.SortBy != other.Sorting?.SortBy)
                return false;

            // Price bounds are compared one at a time, so missing Price objects on both sides
            // count as equal.
            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Price?.From != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Price?.From) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Price?.To != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Price?.To) return false;

            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Rating != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Rating) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Rating != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.Rating) return false;

            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.TransmissionType != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.TransmissionType) return false;

            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.YearFrom != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.YearFrom) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.YearTo != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.YearTo) return false;

            if (VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.AlredorVerified != other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.AlredorVerified) return false;

            // Date range and flexible-search flag sit directly on BasicSearchCriteria, outside the
            // filter object.
            if (VehicleSearchCriteria?.BasicSearchCriteria?.DateFrom != other.VehicleSearchCriteria?.BasicSearchCriteria?.DateFrom) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.DateTo != other.VehicleSearchCriteria?.BasicSearchCriteria?.DateTo) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.FlexibleSearch != other.VehicleSearchCriteria?.BasicSearchCriteria?.FlexibleSearch) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.Address != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.Address) return false;
            // GpsArea is compared through its leaf values: centre, subdivisions and both boundary
            // corners, rather than as one object.
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.Center?.Lat != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.Center?.Lat) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.Center?.Lon != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.Center?.Lon) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.CountrySubdivision != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.CountrySubdivision) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.BtmRightPoint?.Lat != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.BtmRightPoint?.Lat) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.BtmRightPoint?.Lon != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.BtmRightPoint?.Lon) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.TopLeftPoint?.Lat != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.TopLeftPoint?.Lat) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.TopLeftPoint?.Lon != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.LocationBoundary?.TopLeftPoint?.Lon) return false;
            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.MunicipalitySubdivision != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.GpsArea?.MunicipalitySubdivision) return false;

            if (VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.IsCurrentLocation != other.VehicleSearchCriteria?.BasicSearchCriteria?.LocationSearchCriteria?.IsCurrentLocation) return false;

            // Both matches start false so a list present on only one side fails the match.
            bool makeCodesMatch = false;
            bool modelCodesMatch = false;
            // makeCodes is later compared only with otherMakeCodes, and modelCodes only with
            // otherModelCodes.
            List<string> makeCodes = VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.MakeCodes;
            List<string> otherModelCodes = other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.ModelCodes;

            List<string> modelCodes = VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.ModelCodes;
            List<string> otherMakeCodes = other.VehicleSearchCriteria?.BasicSearchCriteria?.BasicSearchFilter?.MakeCodes;
            // Every earlier check has already passed by this point, so with no code list on either
            // side the criteria are equal.
            if (makeCodes == null && otherMakeCodes == null && modelCodes == null && otherModelCodes == null)
            {
                return true;
            }
            // Two missing lists of one kind count as a match, while one missing and one present
            // leaves that flag false.
            if (makeCodes == null && otherMakeCodes == null)
            {
                makeCodesMatch = true;
            }
            if (modelCodes == null && otherModelCodes == null)
            {
                modelCodesMatch = true;
            }
            // An empty list is not null, so it is compared rather than treated as missing, and an
            // empty list against null fails. For example, ["b","a"] against ["a","b"] goes to
            // IsOrderIndependentEqualTo.
            if (makeCodes != null && otherMakeCodes != null)
            {
                makeCodesMatch = makeCodes.IsOrderIndependentEqualTo(otherMakeCodes);
            }
            if (modelCodes != null && otherModelCodes != null)
            {
                modelCodesMatch = modelCodes.IsOrderIndependentEqualTo(otherModelCodes);
            }
            // Both kinds must match. For example, equal make codes but model codes present only on
            // this side gives true && false, so the result is false.
            return makeCodesMatch && modelCodesMatch;
        }
    }
}
