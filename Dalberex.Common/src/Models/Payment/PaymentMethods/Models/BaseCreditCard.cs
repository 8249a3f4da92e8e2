using Dalberex.Common.Enums.Payment;

namespace Dalberex.Common.Models.Payment.PaymentMethods.Models
{
    public class BaseCreditCard
    {
        #region Properties

        /// <summary>
        /// Card unique code/token
        /// </summary>
        public string LastFourDigits { get; set; }

        /// <summary>
        /// Payment method code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The brand of the card
        /// </summary>
        public Brands Brand { get; set; }

        /// <summary>
        /// Defaults to false. Code that lists cards must check this flag itself.
        /// </summary>
        public bool IsDeleted { get; set; }

        #endregion
    }
}
