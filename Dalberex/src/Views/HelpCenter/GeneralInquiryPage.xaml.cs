/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.HelpCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralInquiryPage : ContentPage
    {
        public GeneralInquiryPage()
        {
            // Builds the XAML-defined controls, so it must run before named elements are used.
            InitializeComponent();
        }
    }
}
