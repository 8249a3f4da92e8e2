/*
 * Lookup shapes for vehicle models, odometer ranges and service centers.
 */
using System.Collections.Generic;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Models.Specs
{
    public sealed class VehicleModel
    {
        public string ModelCode { get; set; }

        public string MakeCode { get; set; }

        public string ModelName { get; set; }
    }

    public sealed class OdometerRange
    {
        public string OdometerRangeCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// True when the code is non-blank; the name plays no part in the check.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(OdometerRangeCode);

        public OdometerRange()
        {
        }

        /// <summary>
        /// Uses the code as the display name too, so a range built from a bare code shows that code
        /// until a real name is set.
        /// </summary>
        public OdometerRange(string odometerRangeCode)
        {
            OdometerRangeCode = odometerRangeCode;
            Name = odometerRangeCode;
        }
    }

    public sealed class VehicleServiceCenters
    {
        public string ServiceCenterCode { get; set; }

        public string Name { get; set; }

        public Image Image { get; set; }

        public List<string> ServiceCenterBranchesCodes { get; set; }
    }
}
