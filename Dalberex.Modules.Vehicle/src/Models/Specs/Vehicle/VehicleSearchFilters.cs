/*
 * Holds the criteria of a vehicle search as a ReactiveUI object whose properties are serialized to
 * JSON under snake_case names. It also compares one set of filters against another. The
 * constructor and ResetFilters keep every list non-null, and EqualsInner, GetHashCode and Clone
 * rely on that because they call into the lists without null checks. The Is...Changed helpers
 * treat this instance as the previous state and a new instance as the candidate. IsFiltersChanged
 * and IsFiltersOrSortingChanged combine them into one answer, while GetNumOfUsedFilters counts how
 * many filter groups are active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Address;
using Newtonsoft.Json;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    public sealed partial class VehicleSearchFilters : ReactiveUI.ReactiveObject, IEquatable<VehicleSearchFilters>, ICloneable
    {
        /// <summary>
        /// The Reactive attribute is woven by ReactiveUI.Fody into a property that raises change
        /// notifications. With NullValueHandling.Ignore, a null value is left out of the JSON
        /// instead of being written as null.
        /// </summary>
        [JsonProperty("year_from", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public int? YearFrom { get; set; }

        [JsonProperty("year_to", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public int? YearTo { get; set; }

        [JsonProperty("price_range", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public Price PriceRange { get; set; }

        [JsonProperty("make_codes"), Reactive]
        public List<string> MakeCodes { get; set; }

        [JsonProperty("model_codes"), Reactive]
        public List<string> ModelCodes { get; set; }

        [JsonProperty("car_types"), Reactive]
        public List<int> CarTypes { get; set; }

        [JsonProperty("transmission_type"), Reactive]
        public TransmissionType TransmissionType { get; set; }

        [JsonProperty("city_codes"), Reactive]
        public List<string> CityCodes { get; set; }

        [JsonProperty("area_codes"), Reactive]
        public List<string> AreaCodes { get; set; }

        [JsonProperty("booking_dates", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public BookingDate BookingDates { get; set; }

        [JsonProperty("flexible_search", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public bool? FlexibleSearch { get; set; }

        [JsonProperty("flexible_flags", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public FlexSearchOptions? FlexibleFlags { get; set; }

        [JsonProperty("gps_area", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public GpsArea GpsArea { get; set; }

        [JsonProperty("current_location", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public Position CurrentLocation { get; set; }

        [JsonProperty("is_current_location", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public bool? IsCurrentLocation { get; set; }
        
        /// <summary>
        /// This property has no Reactive attribute, so setting it raises no change notification,
        /// unlike its neighbours.
        /// </summary>
        [JsonProperty("is_delivery", NullValueHandling = NullValueHandling.Ignore)]
        public bool? DeliverToLocation { get; set; }

        [JsonProperty("car_delivery_location", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public Position CarDeliveryLocation { get; set; }

        /// <summary>
        /// This flag is serialized and copied by Clone, but EqualsInner, GetHashCode and the change
        /// checks never look at it.
        /// </summary>
        [JsonProperty("load_owner_profile", NullValueHandling = NullValueHandling.Ignore), Reactive]
        public bool LoadOwnerProfile { get; set; }

        [JsonProperty("sorting"), Reactive]
        public Sorting Sorting { get; set; }

        [JsonProperty("pagination"), Reactive]
        public Pagination Pagination { get; set; }

        /// <summary>
        /// Lists start empty rather than null, and Sorting and Pagination start as new instances,
        /// because equality, hashing and Clone dereference them directly. PriceRange, BookingDates
        /// and the location properties stay null until set.
        /// </summary>
        public VehicleSearchFilters()
        {
            FlexibleFlags = FlexSearchOptions.FlexNone;
            MakeCodes = new List<string>();
            ModelCodes = new List<string>();
            CarTypes = new List<int>();
            TransmissionType = TransmissionType.Both;
            CityCodes = new List<string>();
            AreaCodes = new List<string>();
            FlexibleSearch = false;
            LoadOwnerProfile = true;
            Sorting = new Sorting();
            Pagination = new Pagination();
        }
        
        /// <summary>
        /// Compares every serialized property except LoadOwnerProfile. Object-typed members such as
        /// PriceRange, GpsArea and Sorting go through their types' own == operators, and the five
        /// code lists go through IsOrderIndependentEqualTo.
        /// </summary>
        private bool EqualsInner(VehicleSearchFilters other)
        {
            return YearFrom == other.YearFrom
                   && YearTo == other.YearTo
                   && PriceRange == other.PriceRange
                   && MakeCodes.IsOrderIndependentEqualTo(other.MakeCodes)
                   && ModelCodes.IsOrderIndependentEqualTo(other.ModelCodes)
                   && CarTypes.IsOrderIndependentEqualTo(other.CarTypes)
                   && TransmissionType == other.TransmissionType
                   && CityCodes.IsOrderIndependentEqualTo(other.CityCodes)
                   && AreaCodes.IsOrderIndependentEqualTo(other.AreaCodes)
                   && BookingDates == other.BookingDates
                   && FlexibleSearch == other.FlexibleSearch
                   && FlexibleFlags == other.FlexibleFlags
                   && GpsArea == other.GpsArea
                   && CurrentLocation == other.CurrentLocation
                   && IsCurrentLocation == other.IsCurrentLocation
                   && DeliverToLocation == other.DeliverToLocation
                   && CarDeliveryLocation == other.CarDeliveryLocation
                   && Sorting == other.Sorting
                   && Pagination == other.Pagination;
        }
        
        /// <summary>
        /// Counts filter groups, not properties: YearFrom and YearTo together count once, make and
        /// model codes count once, and city and area codes count once. For example, YearFrom 2015,
        /// MakeCodes ["x"], ModelCodes ["y"] and TransmissionType Both give 2. Booking dates,
        /// flexible search, location and sorting never add to the count.
        /// </summary>
        public int GetNumOfUsedFilters()
        {
            var numOfUsedFilters = 0;
            if (YearFrom != null || YearTo != null)
            {
                numOfUsedFilters++;
            }
            // A PriceRange object counts only when its own IsValid reports true, so a present but
            // invalid range adds nothing.
            if (PriceRange != null && PriceRange.IsValid)
            {
                numOfUsedFilters++;
            }
            if ((MakeCodes != null && MakeCodes.Count > 0) || (ModelCodes != null && ModelCodes.Count > 0))
            {
                numOfUsedFilters++;
            }
            if (CarTypes != null && CarTypes.Count > 0)
            {
                numOfUsedFilters++;
            }
            // Default and Both both mean that no transmission restriction is set, so only a
            // specific type adds one.
            if (TransmissionType != TransmissionType.Default && TransmissionType != TransmissionType.Both)
            {
                numOfUsedFilters++;
            }
            if ((CityCodes != null && CityCodes.Count > 0) || (AreaCodes != null && AreaCodes.Count > 0))
            {
                numOfUsedFilters++;
            }
            // Only an explicit true counts; null and false do not.
            if (DeliverToLocation != null && DeliverToLocation != false)
            {
                numOfUsedFilters++;
            }
            return numOfUsedFilters;
        }
        /// <summary>
        /// Clears exactly the groups GetNumOfUsedFilters counts, so that method returns 0
        /// afterwards. Sorting, pagination, booking dates, flexible search and the location
        /// properties are left as they are. TransmissionType becomes Default rather than the
        /// constructor's Both, and both count as unset.
        /// </summary>
        public void ResetFilters()
        {
            YearFrom = null;
            YearTo = null;
            PriceRange = null;
            MakeCodes = new List<string>();
            ModelCodes = new List<string>();
            CarTypes = new List<int>();
            TransmissionType = TransmissionType.Default;
            CityCodes = new List<string>();
            AreaCodes = new List<string>();
            DeliverToLocation = null;
        }
        /// <summary>
        /// Like the other Is...Changed helpers, this reads newFilters without a null check, so a
        /// caller outside IsFiltersChanged must pass a non-null instance.
        /// </summary>
        internal bool IsYearRangeChanged(VehicleSearchFilters newFilters)
        {
            return YearFrom != newFilters.YearFrom
                   || YearTo != newFilters.YearTo;
        }
        internal bool IsPriceRangeChanged(VehicleSearchFilters newFilters)
        {
            return PriceRange != newFilters.PriceRange;
        }
        /// <summary>
        /// Uses the same IsOrderIndependentEqualTo comparison as EqualsInner, so this check and
        /// equality agree on these lists.
        /// </summary>
        private bool IsCarMakeOrModelChanged(VehicleSearchFilters newFilters)
        {
            return !MakeCodes.IsOrderIndependentEqualTo(newFilters.MakeCodes)
                   || !ModelCodes.IsOrderIndependentEqualTo(newFilters.ModelCodes);
        }
        internal bool IsCarTypesChanged(VehicleSearchFilters newFilters)
        {
            return !CarTypes.IsOrderIndependentEqualTo(newFilters.CarTypes);
        }
        internal bool IsTransmissionTypeChanged(VehicleSearchFilters newFilters)
        {
            return TransmissionType != newFilters.TransmissionType;
        }
        private bool IsCarCityOrAreaChanged(VehicleSearchFilters newFilters)
        {
            return !CityCodes.IsOrderIndependentEqualTo(newFilters.CityCodes)
                   || !AreaCodes.IsOrderIndependentEqualTo(newFilters.AreaCodes);
        }
        private bool IsDeliverToLocationChanged(VehicleSearchFilters newFilters)
        {
            return DeliverToLocation != newFilters.DeliverToLocation;
        }
        internal bool IsSortingChanged(VehicleSearchFilters newFilters)
        {
            return Sorting != newFilters.Sorting;
        }
        /// <summary>
        /// Compares GpsArea, IsCurrentLocation and CurrentLocation only; CarDeliveryLocation is not
        /// compared. IsFiltersChanged does not call this method, so a location change has to be
        /// checked separately.
        /// </summary>
        internal bool IsLocationChanged(VehicleSearchFilters newFilters)
        {
            return GpsArea != newFilters.GpsArea
                   || IsCurrentLocation != newFilters.IsCurrentLocation
                   || CurrentLocation != newFilters.CurrentLocation;
        }
        /// <summary>
        /// A null newFilters counts as a change. The checks are joined with || and stop at the
        /// first difference found. Sorting, pagination, booking dates, flexible search and location
        /// are not compared here, so two instances can be unequal under Equals while this still
        /// returns false.
        /// </summary>
        public bool IsFiltersChanged(VehicleSearchFilters newFilters)
        {
            return newFilters == null
                   || IsYearRangeChanged(newFilters)
                   || IsPriceRangeChanged(newFilters)
                   || IsCarMakeOrModelChanged(newFilters)
                   || IsCarTypesChanged(newFilters)
                   || IsTransmissionTypeChanged(newFilters)
                   || IsCarCityOrAreaChanged(newFilters)
                   || IsDeliverToLocationChanged(newFilters);
        }
        /// <summary>
        /// Adds the sorting comparison on top of IsFiltersChanged; pagination is still ignored, so
        /// moving to another page is not reported as a change.
        /// </summary>
        public bool IsFiltersOrSortingChanged(VehicleSearchFilters newFilters)
        {
            return newFilters == null
                   || IsFiltersChanged(newFilters)
                   || Sorting != newFilters.Sorting;
        }
        /// <inheritdoc />
        public override bool Equals(object other)
        {
            // Requires the exact runtime type before casting, so EqualsInner only ever receives a
            // VehicleSearchFilters.
            return other != null && (ReferenceEquals(this, other) ||
                                     (other.GetType() == GetType()) && EqualsInner((VehicleSearchFilters) other));
        }
        
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the same properties EqualsInner compares and leaves out LoadOwnerProfile in
            // the same way. The lists contribute through GetOrderIndependentHashCode, the
            // counterpart of the IsOrderIndependentEqualTo comparison used in equality.
            var hashCode = new HashCode();
            hashCode.Add(YearFrom);
            hashCode.Add(YearTo);
            hashCode.Add(PriceRange);
            hashCode.Add(MakeCodes.GetOrderIndependentHashCode());
            hashCode.Add(ModelCodes.GetOrderIndependentHashCode());
            hashCode.Add(CarTypes.GetOrderIndependentHashCode());
            hashCode.Add(TransmissionType);
            hashCode.Add(CityCodes.GetOrderIndependentHashCode());
            hashCode.Add(AreaCodes.GetOrderIndependentHashCode());
            hashCode.Add(BookingDates);
            hashCode.Add(FlexibleSearch);
            hashCode.Add(FlexibleFlags);
            hashCode.Add(GpsArea);
            hashCode.Add(CurrentLocation);
            hashCode.Add(IsCurrentLocation);
            hashCode.Add(DeliverToLocation);
            hashCode.Add(CarDeliveryLocation);
            hashCode.Add(Sorting);
            hashCode.Add(Pagination);
            return hashCode.ToHashCode();
        }
        
        /// <summary>
        /// Two null operands are equal, and exactly one null operand gives false without calling
        /// EqualsInner.
        /// </summary>
        public static bool operator ==(VehicleSearchFilters left, VehicleSearchFilters right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left.EqualsInner(right));
        }
        
        public static bool operator !=(VehicleSearchFilters left, VehicleSearchFilters right)
        {
            return !(left == right);
        }

        public object Clone()
        {
            // Nested objects are copied through their own Clone methods, with ?. for members that
            // may be null. Each list is rebuilt as a new List, so adding to or removing from the
            // clone's lists leaves the original unchanged. The lists, Sorting and Pagination are
            // used without null checks, so a null there makes Clone throw.
            return new VehicleSearchFilters
            {
                YearFrom = YearFrom,
                YearTo = YearTo,
                PriceRange = (Price) PriceRange?.Clone(),
                MakeCodes = MakeCodes.Select((makeCode) => (string) makeCode.Clone()).ToList(),
                ModelCodes = ModelCodes.Select((modelCode) => (string) modelCode.Clone()).ToList(),
                CarTypes = CarTypes.ToList(),
                TransmissionType = TransmissionType,
                CityCodes = CityCodes.Select((cityCode) => (string) cityCode.Clone()).ToList(),
                AreaCodes = AreaCodes.Select((areaCode) => (string) areaCode.Clone()).ToList(),
                BookingDates = (BookingDate) BookingDates?.Clone(),
                FlexibleSearch = FlexibleSearch,
                FlexibleFlags = FlexibleFlags,
                GpsArea = (GpsArea) GpsArea?.Clone(),
                CurrentLocation = CurrentLocation?.Clone(),
                IsCurrentLocation = IsCurrentLocation,
                DeliverToLocation = DeliverToLocation,
                CarDeliveryLocation = CarDeliveryLocation?.Clone(),
                LoadOwnerProfile = LoadOwnerProfile,
                Sorting = (Sorting) Sorting.Clone(),
                Pagination = (Pagination) Pagination.Clone()
            };
        }

        public bool Equals(VehicleSearchFilters other)
        {
            // A null argument gives false; otherwise the result matches Equals(object) and the ==
            // operator.
            return !ReferenceEquals(other, null) && (ReferenceEquals(this, other) || EqualsInner(other));
        }
    }
}
