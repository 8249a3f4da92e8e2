/*
 * Pairs a string code with a boolean value for filtering by feature.
 */
namespace Dalberex.Modules.Vehicle.Models.Vehicle
{
    public class FeatureSearchCriteria
    {
        public string Code { get; set; }
        public bool Value { get; set; }
    }
}
