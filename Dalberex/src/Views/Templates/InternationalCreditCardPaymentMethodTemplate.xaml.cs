/*
 * Declares a Xamarin.Forms data template whose layout is defined in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class InternationalCreditCardPaymentMethodTemplate : DataTemplate
    {
        public InternationalCreditCardPaymentMethodTemplate()
        {
            // Builds the template's content from the compiled XAML; without this call the template
            // stays empty.
            InitializeComponent();
        }
    }
}
