/*
 * A Xamarin.Forms content view whose layout comes from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripCard : ContentView
    {                
        public TripCard()
        {
            // Builds the elements declared in XAML, which stay null until this call.
            InitializeComponent();
        }
    }
}
