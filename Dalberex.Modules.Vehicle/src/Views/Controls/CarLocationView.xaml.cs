/*
 * Code-behind for a compiled XAML content view; its constructor only loads the markup.
 */
using Dalberex.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarLocationView : ContentView
    {
        public CarLocationView()
        {
            // Builds the children declared in the XAML, so without it the view stays empty.
            InitializeComponent();
        }
    }
}
