/*
 * Rejection reasons: Availability 0, RentalPeriod 1, Price 2.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum RejectionReasonType
    {
        Availability,
        RentalPeriod,
        Price
    }
}
