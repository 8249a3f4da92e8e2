using System.Collections.Generic;

namespace Dalberex.Common.Models.Payment.PaymentMethods.Models
{
    public class MyCards
    {
        #region Properties

        /// <summary>
        /// All the saved payment
        /// </summary>
        public List<BaseCreditCard> Cards { get; set; }

        /// <summary>
        /// The code of the preferred card
        /// </summary>
        public string PreferredCardCode { get; set; }

        #endregion
    }
}
