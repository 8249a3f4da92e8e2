/*
 * Declares the constructor of a XAML-compiled reactive content view typed to
 * OnGoingTripPageViewModel, which only loads its markup.
 */
using System.Reactive;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OngoingTripCard : ReactiveContentView<OnGoingTripPageViewModel>
    {
        public OngoingTripCard()
        {
            // Builds the element tree declared in the XAML; named elements stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
