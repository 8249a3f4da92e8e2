/*
 * Paged request and response shapes for fetching vehicles similar to a given one. Index, Skip and
 * Take page the results, and the nullable criteria fields let a caller leave the rate, year or
 * transmission unset.
 */
using System.Collections.Generic;
using Dalberex.Common.Models.Booking;

namespace Dalberex.Modules.Vehicle.Models.SimilarVehicles
{
    public sealed class SimilarVehiclesRequest
    {
        public int Index { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }

        public VehicleCriteria Criteria { get; set; }
    }

    public sealed class VehicleCriteria
    {
        public string VehicleCode { get; set; }

        public string BookFrom { get; set; }

        public string BookTo { get; set; }

        public decimal? DailyRate { get; set; }

        public int? ManufactureYear { get; set; }

        public int? TransmissionType { get; set; }
    }

    public sealed class SimilarVehiclesResponse
    {
        public List<VehicleSummary> SimilarVehicles { get; set; }
    }
}
