/*
 * A vehicle model lookup entry, valid once it has a non-blank model code; the second constructor
 * sets only that code and leaves the name and years null.
 */
namespace Dalberex.Common.Models.VehicleLookupsModels
{
    public sealed class BaseModel
    {
        public string ModelCode { get; set; }

        public string Name { get; set; }

        public int? EligibleFromYear { get; set; }

        public int? ManufactureToYear { get; set; }

        public bool IsValid => !string.IsNullOrWhiteSpace(ModelCode);

        public BaseModel()
        {
        }

        public BaseModel(string modelCode)
        {
            ModelCode = modelCode;
        }
    }
}
