using Dalberex.Common.Enums.Payment;

namespace Dalberex.Common.Models.Payment.PaymentMethods.Models
{
    using PaymentMethods = Dalberex.Common.Enums.Payment.PaymentMethods;

    public sealed class MyPaymentMethods
    {
        #region Properties

        /// <summary>
        /// Contains the spectific payment method that the user prefer
        /// </summary>
        public PaymentMethods PreferredPaymentMethod { get; set; }

        public MyCards Cards { get; set; }

        #endregion
    }
}
