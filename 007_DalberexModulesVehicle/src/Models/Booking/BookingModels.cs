using Dalberex.Modules.Vehicle.Enums;

namespace Dalberex.Modules.Vehicle.Models.Booking
{
    public sealed class BookingRejectionReason
    {
        public RejectionType Type { get; set; }

        public string SystemDefinedReasonCode { get; set; }

        public string UserDefinedReason { get; set; }
    }

    public sealed class RejectionReason
    {
        public string Code { get; set; }

        public string Reason { get; set; }
    }

    public sealed class InsuranceRevenuePackage
    {
        public string Name { get; set; }

        public decimal DailyRate { get; set; }

        public decimal PercentageOfRentalRevenue { get; set; }
    }
}
