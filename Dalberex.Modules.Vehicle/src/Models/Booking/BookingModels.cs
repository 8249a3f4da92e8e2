/*
 * Booking-related models. They cover a rejection reason that is either chosen by system code or
 * written by the user, a code and text pair for listing reasons, and an insurance revenue package
 * with rates, revenue share and an optional help link.
 */
using Dalberex.Modules.Vehicle.Enums;
using Newtonsoft.Json;
using Prism.Commands;
using Xamarin.Essentials;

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

        public string TagLine { get; set; }

        public decimal DailyRate { get; set; }

        public decimal WeeklyRate { get; set; }

        public decimal MonthlyRate { get; set; }

        public decimal PercentageOfRentalRevenue { get; set; }

        public string ImageName { get; set; }

        public string HelpText { get; set; }

        public string HelpLink { get; set; }

        /// <summary>
        /// True only when HelpText is non-empty. HelpLink itself is not checked.
        /// </summary>
        public bool HasHelpLine => !string.IsNullOrEmpty(HelpText);

        /// <summary>
        /// Excluded from JSON. Each read creates a new command that opens HelpLink through the
        /// platform launcher.
        /// </summary>
        [JsonIgnore]
        public DelegateCommand LinkCommand => new DelegateCommand(async () => await Launcher.OpenAsync(HelpLink));
    }
}
