/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PromptPopup
    {
        public PromptPopup()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
