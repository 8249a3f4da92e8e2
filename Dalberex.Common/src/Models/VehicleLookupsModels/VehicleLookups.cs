/*
 * Lookup entries for vehicle makes, valid once MakeCode is non-blank, and for body shapes with an
 * id, a name and an image URL.
 */
namespace Dalberex.Common.Models.VehicleLookupsModels
{
    public class BaseMake
    {
        public int? Id { get; set; }
        public string MakeCode { get; set; }
        public string Name { get; set; }

        public bool IsValid => !string.IsNullOrWhiteSpace(MakeCode);
    }

    public class VehicleType
    {
        public int ShapeId { get; set; }
        public string ShapeName { get; set; }
        public string imageUrl { get; set; }
    }
}
