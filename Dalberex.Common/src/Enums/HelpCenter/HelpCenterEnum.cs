/*
 * Help-center topics with explicit values 0 to 15. Each Description holds a short code string
 * rather than the member name, so any lookup by description must match these strings exactly.
 * Because the numbers are explicit, editing a code leaves the stored values unchanged.
 * UpcommingTrips keeps its spelling as declared.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums.HelpCenter
{
    public enum HelpCenterEnum
    {
        [Description("TsOn")]
        OngoingTrips = 0,
        [Description("TsUp")]
        UpcommingTrips = 1,
        [Description("TsCom")]
        CompletedTrips = 2,
        [Description("TsComRTF")]
        ReportTrafficFine = 3,
        [Description("TsComC")]
        CompletedTripComplain = 4,
        [Description("TsComD")]
        CompletedTripDispute = 5,
        [Description("Cs")]
        Cars = 6,
        [Description("Gen")]
        General = 7,
        [Description("GenCar")]
        CarListing = 8,
        [Description("GenTrips")]
        Trips = 9,
        [Description("GenIns")]
        Insurance = 10,
        [Description("GenPay")]
        Payments = 11,
        [Description("GenSug")]
        SuggestAFeature = 12,
        [Description("GenBook")]
        BookingRequests = 13,
        [Description("Ts")]
        TripsTS = 14,
        [Description("GenCon")]
        ContactDalberexMe = 15,
    }
}
