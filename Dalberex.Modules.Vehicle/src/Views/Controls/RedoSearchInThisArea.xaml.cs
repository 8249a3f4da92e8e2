/*
 * A Xamarin.Forms content view whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RedoSearchInThisArea : ContentView
    {
        public RedoSearchInThisArea()
        {
            // Loads the XAML-defined content; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
