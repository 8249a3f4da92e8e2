/*
 * Reusable content view with no logic of its own; its constructor only loads compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerRequestNewCard : ContentView
    {
        public OwnerRequestNewCard()
        {
            InitializeComponent();
        }
    }
}
