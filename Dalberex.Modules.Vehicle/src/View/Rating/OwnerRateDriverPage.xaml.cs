/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.View.Rating
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerRateDriverPage : ContentPage
    {
        public OwnerRateDriverPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
