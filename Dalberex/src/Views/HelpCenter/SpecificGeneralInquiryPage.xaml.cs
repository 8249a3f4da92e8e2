/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.HelpCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecificGeneralInquiryPage : ContentPage
    {
        public SpecificGeneralInquiryPage()
        {
            // Builds the controls declared in the XAML, so named elements are null before this
            // call.
            InitializeComponent();
        }
    }
}
