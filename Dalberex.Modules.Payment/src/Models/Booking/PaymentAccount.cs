/*
 * Payment-side booking objects: a mobile number for creating a payment account, and vehicle codes
 * for statistics requests and results. It also holds a vehicle's financial summary, where earnings
 * and depreciation are optional, and a price category code and name.
 */
using Dalberex.Common.Models.Booking;

namespace Dalberex.Modules.Payment.Models.Booking
{
    public class CreatePaymentAccountRequest
    {
        public string MobilePhoneNumber { get; set; }
    }

    public class VehicleBookingInfoModel
    {
        public string VehicleCode { get; set; }
    }

    public class VehiclesPaymentStatistics
    {
        public string VehicleCode { get; set; }
    }

    public class VehicleFinancialSummary
    {
        public double? TotalEarning { get; set; }
        public double MarketValue { get; set; }
        public double? Depreciation { get; set; }
        public VehicleSummary VehicleSummary { get; set; }
    }

    public class PriceCategory
    {
        public string CategoryCode { get; set; }
        public string CategoryName { get; set; }
    }
}
