using Dalberex.Common.Enums.Payment;

namespace Dalberex.Common.Models.Payment.PaymentMethods
{
    using PaymentMethods = Dalberex.Common.Enums.Payment.PaymentMethods;

    public class CreditCardObserv
    {
        #region Properties

        /// <summary>
        /// Human readable title
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Payment method code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Whether to show credit card image (based on plugin availability)
        /// </summary>
        public bool HasImage { get; set; }

        /// <summary>
        /// Big title next to image
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// medium title under Title
        /// </summary>
        public string SubTitle { get; set; }

        /// <summary>
        /// Source link for image
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// Payment method see <see cref="Dalberex.Common.Enums.Payment.PaymentMethods"/>
        /// </summary>
        public PaymentMethods PaymentMethod { get; set; }

        #endregion

        #region C'Tors

        /// <summary>
        /// Leaves every property at its default: null strings, HasImage false and the enum's zero
        /// value.
        /// </summary>
        public CreditCardObserv()
        {
        }

        /// <summary>
        /// paymentMethod comes before the optional arguments, so callers that skip title, subtitle
        /// and link get null for all three.
        /// </summary>
        public CreditCardObserv(string name, string code, bool hasImage, PaymentMethods paymentMethod, string title = null, string subtitle = null, string link = null)
        {
            Name = name;
            Code = code;
            HasImage = hasImage;
            Title = title;
            SubTitle = subtitle;
            Link = link;
            PaymentMethod = paymentMethod;
        }

        #endregion
    }
}
