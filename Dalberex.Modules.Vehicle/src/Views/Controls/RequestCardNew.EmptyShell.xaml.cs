using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class RequestCardNew : ContentView
    {

    }
}
