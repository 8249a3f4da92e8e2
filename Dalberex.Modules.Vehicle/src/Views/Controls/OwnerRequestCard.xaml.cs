/*
 * Code-behind for a reusable Xamarin.Forms view whose layout is defined entirely in its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerRequestCard : ContentView
    {
        public OwnerRequestCard()
        {
            // Builds the children declared in XAML; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
