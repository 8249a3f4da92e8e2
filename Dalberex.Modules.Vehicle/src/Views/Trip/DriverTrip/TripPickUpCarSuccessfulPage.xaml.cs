/*
 * Code-behind for a compiled XAML page typed to TripPickUpCarSuccessfulPageViewModel through
 * ReactiveContentPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Common;

using ReactiveUI;

using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Extensions.Markup;

using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class TripPickUpCarSuccessfulPage : ReactiveContentPage<TripPickUpCarSuccessfulPageViewModel>
    {
        public TripPickUpCarSuccessfulPage()
        {
            // Builds the controls declared in the XAML, so it must run before any code uses named
            // elements or bindings.
            InitializeComponent();
        }
    }
}
