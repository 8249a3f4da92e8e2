/*
 * Code-behind for a tabbed reactive page typed to OnGoingTripPageViewModel; its constructor only
 * loads the XAML layout, which is compiled at build time.
 */
using Core.FE.XAM.Pages.Reactive;

using ReactiveUI;

using Dalberex.Modules.Vehicle.ViewModels.DriverPages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Color = Xamarin.Forms.Color;

namespace Dalberex.Modules.Vehicle.Views.DriverPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OnGoingTripPage : ReactiveTabbedContentPage<OnGoingTripPageViewModel>
    {
        public OnGoingTripPage()
        {
            InitializeComponent();
        }
    }
}
