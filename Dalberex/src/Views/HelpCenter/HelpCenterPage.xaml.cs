/*
 * Xamarin.Forms page whose layout comes from its compiled XAML, with no added logic.
 */
using Dalberex.ViewModels.HelpCenter;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.HelpCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpCenterPage : ContentPage
    {
        public HelpCenterPage()
        {
            // Builds the XAML-declared controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
