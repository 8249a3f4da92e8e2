/*
 * Backs a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.TermsAndConditions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnersSupplementalPage : ContentPage
    {
        public OwnersSupplementalPage()
        {
            // Builds the XAML-declared content, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
