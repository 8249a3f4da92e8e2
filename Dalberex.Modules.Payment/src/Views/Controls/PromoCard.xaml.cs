/*
 * A content view whose layout comes from its XAML, compiled when the project is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dalberex.Modules.Payment.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PromoCard : ContentView
    {
        public PromoCard()
        {
            // Builds the XAML-defined children, so named elements are unavailable before this
            // call.
            InitializeComponent();
        }
    }
}
