/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in compiled XAML.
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
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
