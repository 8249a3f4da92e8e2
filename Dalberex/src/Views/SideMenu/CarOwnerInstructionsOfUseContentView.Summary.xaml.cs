using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    /// <summary>
    /// The content view for the car owners instructions of use menu item
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarOwnerInstructionsOfUseContentView : ContentView
    {
    }
}
