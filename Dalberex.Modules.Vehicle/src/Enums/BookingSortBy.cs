/*
 * Fields by which bookings can be sorted, numbered 0 to 10 in declaration order, each with a
 * Description matching its name.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum BookingSortBy
    {
        /// <summary>
        /// StartDate is 0, so it is the value of a default BookingSortBy.
        /// </summary>
        [Description("StartDate")]
        StartDate,
        [Description("EndDate")]
        EndDate,
        [Description("BookingDate")]
        BookingDate,
        [Description("ConfirmationDate")]
        ConfirmationDate,
        [Description("AcceptedDate")]
        AcceptedDate,
        [Description("CancelledDate")]
        CancelledDate,
        [Description("RejectedDate")]
        RejectedDate,
        [Description("ExpiredDate")]
        ExpiredDate,
        [Description("VehicleMake")]
        VehicleMake,
        [Description("VehicleModel")]
        VehicleModel,
        [Description("ManufacturerYear")]
        ManufacturerYear
    }
}
