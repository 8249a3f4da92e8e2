/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Owner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerExpectedEarningsPage : ContentPage
    {
        public OwnerExpectedEarningsPage()
        {
            // Builds the XAML-declared controls, so named elements are null before this call.
            InitializeComponent();
        }
    }
}
