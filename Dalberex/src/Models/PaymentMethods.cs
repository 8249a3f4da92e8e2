/*
 * Payment-method records share a type and a status from an abstract base. Each sealed subtype adds
 * only its own fields, and the international card subtype adds none.
 */
using Dalberex.Common.Enums.Payment;
using Dalberex.Enums;

namespace Dalberex.Models
{
    public abstract class BasePaymentMethod
    {
        /// <summary>
        /// Type is a plain settable property, so nothing ties it to the subclass; any object can
        /// carry any PaymentMethods value.
        /// </summary>
        public PaymentMethods Type { get; set; }

        public PaymentMethodStatus Status { get; set; }
    }

    public sealed class FawryPaymentMethod : BasePaymentMethod
    {
        public string UnavailabilityReason { get; set; }
    }

    public sealed class CreditCardPaymentMethod : BasePaymentMethod
    {
        public string Code { get; set; }

        public string LastFourDigits { get; set; }

        public Brands Brand { get; set; }
    }

    public sealed class InternationalCreditCardPaymentMethod : BasePaymentMethod
    {
    }
}
