/*
 * Displays a page whose content comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.TermsAndConditions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DryversSupplementalPage : ContentPage
    {
        public DryversSupplementalPage()
        {
            // Builds the page's elements from the XAML.
            InitializeComponent();
        }
    }
}
