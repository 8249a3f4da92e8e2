/*
 * States a booking cart transaction can report, including partial completion.
 */
namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public enum BookingCartTransactionStatus
    {
        Pending,
        Processing,
        Completed,
        PartiallyCompleted,
        Failed
    }
}
