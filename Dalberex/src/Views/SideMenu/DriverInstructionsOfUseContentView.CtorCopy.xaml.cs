/*
 * Side-menu content view, compiled from XAML at build time, whose constructor only loads its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverInstructionsOfUseContentView : ContentView
    {
        public DriverInstructionsOfUseContentView()
        {
            // Builds the XAML-declared layout; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
