/*
 * Code-behind for a content view whose layout and bindings come entirely from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerEarningsCard : ContentView
    {
        public OwnerEarningsCard()
        {
            // Builds the elements declared in the XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
