using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalberex.Common.Models.Specs
{
    /// <summary>
    /// Neither setter checks its range, so zero or negative values are stored as given.
    /// </summary>
    public sealed class Pagination : IEquatable<Pagination>, ICloneable
    {
        //
        // Summary:
        //     The page size can give the exact size of the entries (records) on each page
        public int PageSize { get; set; }

        //
        // Summary:
        //     The page number is ordered and begins with 1.  So a pagenumber of 2 with a page
        //     size of 4 would return records 5 through 8.
        public int PageNumber { get; set; }

        /// <summary>
        /// Starts at page one with one record per page.
        /// </summary>
        public Pagination()
        {
            PageSize = 1;
            PageNumber = 1;
        }

        /// <summary>
        /// Callers check for null before calling, so other is never null here.
        /// </summary>
        bool EqualsInner([NotNull] Pagination other)
        {
            return PageSize.Equals(other.PageSize) &&
                   PageNumber.Equals(other.PageNumber);
        }

        //
        // Summary:
        //     Am equals operation for the Dalberex.Common.Models.Specs.Pagination class. The equals
        //     operation determines if a reference is null or if the information within the class
        //     is equal. The information within the class is all value typed information. If the
        //     class is null or the information is not equal, the method will return false. If
        //     the reference is equal to this personal object (this pointer) then the method
        //     will return true. If the object values are eqaul, the method will return true.
        //
        // Returns:
        //     Returns a ture or false value based on this object's information and the
        //     value parameter typed as an Dalberex.Common.Models.Specs.Pagination object.
        public override bool Equals(object value)
        {
            // The type check makes any non-Pagination argument return false rather than fail the
            // cast. Because the class is sealed, only a Pagination can pass it.
            return value != null && ((object)this == value || value.GetType() == GetType() && EqualsInner((Pagination)value));
        }

        //
        // Summary:
        //     A custmom hash code function that generates a hash code based upon the object
        //     state instead of just the physical pointer value.
        //
        // Returns:
        //     The object state hash code for the Dalberex.Common.Models.Specs.Pagination class.
        public override int GetHashCode()
        {
            // Hashes the same two fields EqualsInner compares, so equal settings give equal hash
            // codes. Both are settable, so changing one after use as a dictionary key changes its
            // hash.
            var hashcode = new HashCode();
            hashcode.Add(PageSize);
            hashcode.Add(PageNumber);
            return hashcode.ToHashCode();
        }

        //
        // Summary:
        //     This equality operator checks if that references in both parameters are the same,
        //     but will validate the object state if the reference is not the same.
        //
        // Parameters:
        //   left:
        //     The left side induction variable in the binary operator.
        //
        //   right:
        //     The right side induction variable in the binary operator.
        //
        // Returns:
        //     Returns a boolean true or false value based on the left and right side induction
        //     variables with the binary operation.
        public static bool operator ==(Pagination left, Pagination right)
        {
            // Casting to object compares references and keeps this operator from calling itself.
            // Two nulls are equal, and one null is never equal to an instance.
            return (object)left == right || ((object)left != null && (object)right != null && left.EqualsInner(right));
        }

        //
        // Summary:
        //     This inequality operator checks if that references in both parameters are not
        //     the same, but will validate the object state if the reference is not the same.
        //
        // Parameters:
        //   left:
        //     The left side induction variable in the binary operator.
        //
        //   right:
        //     The right side induction variable in the binary operator.
        //
        // Returns:
        //     Returns a boolean true or false value based on the left and right side induction
        //     variables with the binary operation.
        public static bool operator !=(Pagination left, Pagination right)
        {
            // Defined through == so the two operators never disagree.
            return !(left == right);
        }

        //
        // Summary:
        //     A method to create a safe clone of the object for thread safety.
        //
        // Returns:
        //     Returns the cloned object.
        public object Clone()
        {
            // Both values are ints, so the copy shares no state with the source.
            return new Pagination { PageSize = PageSize, PageNumber = PageNumber };
        }

        //
        // Summary:
        //     A typed function used to compare the contents of the objects.
        //
        // Parameters:
        //   other:
        //     The object typed of Dalberex.Common.Models.Specs.Pagination used within the compare.
        //
        // Returns:
        //     Returns a boolean value based on the operation comparing the contents of the objects
        //     compared to each other.
        public bool Equals(Pagination other)
        {
            // The object cast keeps a null check from going through the overloaded == operator.
            return (object)other != null && ((object)this == other || EqualsInner(other));
        }
    }
}
