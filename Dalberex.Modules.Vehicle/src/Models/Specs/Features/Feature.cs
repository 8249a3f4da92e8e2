/*
 * Describes a vehicle feature by code, name and image, with a boolean value and a choice.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.Features;

namespace Dalberex.Modules.Vehicle.Models.Specs.Features
{
    public sealed class Feature
    {
        public string FeatureCode { get; set; }

        /// <summary>
        /// Read-only alias of FeatureCode; it has no setter, so changing FeatureCode changes both.
        /// </summary>
        public string Code => FeatureCode;

        public string Name { get; set; }

        public Image Image { get; set; }

        public bool BoolValue { get; set; }

        public Choice Choice { get; set; }

        public Feature()
        {
        }

        public Feature(string featureCode)
        {
            FeatureCode = featureCode;
        }
    }
}
