/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.TermsAndConditions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsurancePolicyPage : ContentPage
    {
        public InsurancePolicyPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
