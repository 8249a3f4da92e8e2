/*
 * Picks the Xamarin.Forms data template for each payment-method choice from the runtime type of
 * the payment method it wraps.
 */
using Dalberex.Common.Models;
using Dalberex.Models;

using Xamarin.Forms;

namespace Dalberex.Views.Templates {
    internal sealed class PaymentMethodTemplateSelector : DataTemplateSelector {
        private readonly FawryPaymentMethodTemplate _fawryPaymentMethodTemplate;
        private readonly CreditCardPaymentMethodTemplate _creditCardPaymentMethodTemplate;
        private readonly InternationalCreditCardPaymentMethodTemplate _internationalCreditCardPaymentMethodTemplate;

        /// <summary>
        /// Templates are built once, so every item of a given payment type gets the same instance
        /// instead of a new template per item.
        /// </summary>
        public PaymentMethodTemplateSelector() {
            _fawryPaymentMethodTemplate = new FawryPaymentMethodTemplate();
            _creditCardPaymentMethodTemplate = new CreditCardPaymentMethodTemplate();
            _internationalCreditCardPaymentMethodTemplate = new InternationalCreditCardPaymentMethodTemplate();
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            // Any item that is not a SelectableChoice<BasePaymentMethod> gets no template.
            if (item is not SelectableChoice<BasePaymentMethod> choice)
                return null;

            // A null Data or an unlisted subtype matches none of the type patterns and falls to
            // the discard, returning null.
            return choice.Data switch {
                FawryPaymentMethod _ => _fawryPaymentMethodTemplate,
                CreditCardPaymentMethod _ => _creditCardPaymentMethodTemplate,
                InternationalCreditCardPaymentMethod _ => _internationalCreditCardPaymentMethodTemplate,
                _ => null
            };
        }
    }
}
