/*
 * Code-behind for a compiled XAML page that pairs with PickupInstructionsPageViewModel through a
 * reactive content page base and only loads its markup.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickupInstructionsPage : Core.FE.XAM.Pages.Reactive.ReactiveContentPage<PickupInstructionsPageViewModel>
    {
        public PickupInstructionsPage()
        {
            // Builds the controls declared in the XAML markup, so it must run before any named
            // element is used.
            InitializeComponent();
        }
    }
}
