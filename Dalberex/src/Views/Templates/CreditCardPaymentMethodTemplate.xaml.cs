/*
 * Defines a DataTemplate whose content is declared in the paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CreditCardPaymentMethodTemplate : DataTemplate
    {
        public CreditCardPaymentMethodTemplate()
        {
            // Loads the XAML-declared content into this template.
            InitializeComponent();
        }
    }
}
