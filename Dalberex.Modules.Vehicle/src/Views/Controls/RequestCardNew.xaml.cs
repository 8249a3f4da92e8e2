/*
 * Content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class RequestCardNew : ContentView
{
    public RequestCardNew()
    {
        // Named XAML elements exist only after this runs.
        InitializeComponent();
    }
}
