/*
 * Holds the location, filter, date range and flexibility flag of a vehicle search, with value
 * equality and copying. Both Equals methods and the == operator funnel into EqualsInner, and
 * GetHashCode hashes the same five values, passing the dates through the same string comparer so
 * equal instances hash alike.
 */
using System;
using Core.FE.XAM.Utilities.Comparers;

namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public sealed class BasicSearchCriteria : IEquatable<BasicSearchCriteria>, ICloneable
    {
        public LocationSearchCriteria LocationSearchCriteria { get; set; }

        public BasicSearchFilter BasicSearchFilter { get; set; }
        
        public string DateFrom { get; set; }
        
        public string DateTo { get; set; }
        
        public bool FlexibleSearch { get; set; }

        /// <summary>
        /// Both nested criteria start as fresh instances, so they are non-null unless a setter
        /// later assigns null, which Clone would not survive.
        /// </summary>
        public BasicSearchCriteria()
        {
            LocationSearchCriteria = new LocationSearchCriteria();
            BasicSearchFilter = new BasicSearchFilter();
        }

        /// <summary>
        /// Callers must rule out a null other first. The nested criteria are compared with their
        /// own == operators.
        /// </summary>
        private bool EqualsInner(BasicSearchCriteria other)
        {
            return
                LocationSearchCriteria == other.LocationSearchCriteria &&
                BasicSearchFilter == other.BasicSearchFilter &&
                EmptyStringEqualityComparer.Instance.Equals(DateFrom, other.DateFrom) &&
                EmptyStringEqualityComparer.Instance.Equals(DateTo, other.DateTo) &&
                FlexibleSearch.Equals(other.FlexibleSearch);
        }

        public override bool Equals(object other) =>
            other != null &&
            (ReferenceEquals(this, other) ||
             other.GetType() == GetType() && EqualsInner((BasicSearchCriteria) other));

        public override int GetHashCode(){
        var hashCode = new HashCode();
            hashCode.Add(LocationSearchCriteria);
        hashCode.Add(BasicSearchFilter);
        hashCode.Add(DateFrom, EmptyStringEqualityComparer.Instance);
        hashCode.Add(DateTo, EmptyStringEqualityComparer.Instance);
        hashCode.Add(FlexibleSearch);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(BasicSearchCriteria left, BasicSearchCriteria right) =>
            ReferenceEquals(left, right) || (object) left != null && (object) right != null && left.EqualsInner(right);

        public static bool operator !=(BasicSearchCriteria left, BasicSearchCriteria right) => !(left == right);

        /// <summary>
        /// The nested criteria are copied through their own Clone, while the null-conditional calls
        /// let either date stay null.
        /// </summary>
        public object Clone() =>
            new BasicSearchCriteria
            {
                LocationSearchCriteria = (LocationSearchCriteria) LocationSearchCriteria.Clone(),
                BasicSearchFilter = (BasicSearchFilter) BasicSearchFilter.Clone(),
                DateFrom = (string) DateFrom?.Clone(),
                DateTo = (string) DateTo?.Clone(),
                FlexibleSearch = FlexibleSearch
            };

        public bool Equals(BasicSearchCriteria other) =>
            (object) other != null && (ReferenceEquals(this, other) || EqualsInner(other));
    }
}
