/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its paired XAML.
 */
using Dalberex.Modules.Vehicle.ViewModels;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views
{
    public sealed partial class AutoCareSubmissionSuccessfulPage : ContentPage
    {
        public AutoCareSubmissionSuccessfulPage()
        {
            // Without this call the XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
