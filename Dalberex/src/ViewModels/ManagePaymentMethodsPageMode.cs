/*
 * Modes the payment methods page can open in; None is the default value.
 */
namespace Dalberex.ViewModels
{
    public enum ManagePaymentMethodsPageMode
    {
        None,
        ChangeUserPaymentMethod,
        ReportBackPaymentMethod,
        ChangeBookingPaymentMethod,
        PayBooking
    }
}
