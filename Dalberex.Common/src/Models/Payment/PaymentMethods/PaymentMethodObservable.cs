/*
 * Builds the display row for one payment method. The constructor takes the method type, an
 * optional saved card and an optional amount, then fills in the label, the amount text and the
 * left and right image names that a view binds to. Prism's BindableBase raises change
 * notifications through SetProperty, so bound views update when these properties change. Only the
 * class itself can set the images. The amount's currency comes from the Country stored in the
 * shared StateManager.
 */
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Resources;
using Prism.Mvvm;

namespace Dalberex.Common.Models.Payment.PaymentMethods
{
    using PaymentMethods = Dalberex.Common.Enums.Payment.PaymentMethods;

    public sealed class PaymentMethodObservable : BindableBase
    {
        #region Members

        private string _paymentMethod;

        private string _paymentValue;

        private string _leftImage;

        private string _rightImage;

        #endregion

        #region Properties

        public BaseCreditCard CreditCard { get; }

        public PaymentMethods PaymentMethodType { get; }

        public string LeftImage
        {
            get => _leftImage;
            private set => SetProperty(ref _leftImage, value);
        }

        public string PaymentMethod
        {
            get => _paymentMethod;
            set => SetProperty(ref _paymentMethod, value);
        }

        public string RightImage
        {
            get => _rightImage;
            private set => SetProperty(ref _rightImage, value);
        }

        public string PaymentValue
        {
            get => _paymentValue;
            set => SetProperty(ref _paymentValue, value);
        }

        #endregion

        #region C'Tor

        public PaymentMethodObservable(PaymentMethods paymentMethodType, BaseCreditCard creditCard = null, string paymentValue = null)
        {
            // Falls back to an empty Country when nothing is stored or the stored item is not a
            // Country, so the currency name may be null instead of the lookup throwing.
            var countryData = StateManager.Instance.GetItem(nameof(Country)) as Country ?? new Country();

            // A null, empty or whitespace amount leaves PaymentValue null. Otherwise the amount
            // goes into the currency format, and its digits are converted to the current culture.
            PaymentValue = !string.IsNullOrWhiteSpace(paymentValue)
                ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, countryData?.CurrencyName, paymentValue, null))
                : null;
            PaymentMethodType = paymentMethodType;

            // Only the CreditCard case stores the card. An enum value not listed here leaves the
            // label, both images and the card unset.
            switch (PaymentMethodType)
            {
                case PaymentMethods.FawryPOS:
                    LeftImage = null;
                    RightImage = "fawry.png";
                    PaymentMethod = AppResource.cashThrough;
                    break;
                case PaymentMethods.CreditCard:
                    CreditCard = creditCard;
                    PaymentMethod = NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.creditCardFormat, CreditCard?.LastFourDigits));
                    LeftImage = "credit_card.png";
                    RightImage = null;
                    break;
                case PaymentMethods.DalberexCredit:
                    LeftImage = "dalberex_credit.png";
                    RightImage = null;
                    PaymentMethod = AppResource.dalberexCredit;
                    break;
                case PaymentMethods.InternationalCreditCard:
                    LeftImage = "worldwide.png";
                    RightImage = null;
                    PaymentMethod = AppResource.internationalCreditCard;
                    break;
            }
        }

        #endregion
    }
}
