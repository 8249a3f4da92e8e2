/*
 * Code-behind for a XAML content view whose compiled markup is built when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarOwnerInstructionsOfUseContentView : ContentView
    {
        public CarOwnerInstructionsOfUseContentView()
        {
            // Creates the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
