/*
 * A kilometre package record. Undefined is one shared instance whose PackageId is null and whose
 * numbers are zero.
 */
namespace Dalberex.Common.Models.Booking
{
    public class KmPackage
    {
        public static readonly KmPackage Undefined = new KmPackage();

        public int? PackageId { get; set; }
        public string Name { get; set; }
        public double KmPercentage { get; set; }
        public double DiscountPercentage { get; set; }
        public int TotalKm { get; set; }
        public int ExtraKm { get; set; }
        public decimal Price { get; set; }
    }
}
