/*
 * Catalogue of available features, accessories and odometer ranges, with features also grouped
 * under named headings.
 */
using System.Collections.Generic;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    public sealed class Specs
    {
        public List<Feature> Features { get; set; }

        public List<BaseAccessory> Accessories { get; set; }

        /// <summary>
        /// Plain codes; OdometerRange(string) can turn each one into a range whose name is that
        /// code.
        /// </summary>
        public List<string> OdometerRanges { get; set; }

        public List<FeatureGroup> FeatureGroups { get; set; }
    }

    public sealed class FeatureGroup
    {
        public string Name { get; set; }

        public List<Feature> Features { get; set; }
    }
}
