/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestCard : ContentView
    {
        public RequestCard()
        {
            // Builds the elements declared in the XAML, so it must run before any named element is
            // used.
            InitializeComponent();
        }
    }
}
