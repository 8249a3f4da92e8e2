/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverPromotionsAndGiftsPage : ContentPage
    {
        public DriverPromotionsAndGiftsPage()
        {
            // Builds the controls declared in the paired XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
