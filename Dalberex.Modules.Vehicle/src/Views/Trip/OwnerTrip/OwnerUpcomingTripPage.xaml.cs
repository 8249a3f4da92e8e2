/*
 * Defines a Xamarin.Forms page whose constructor only loads its XAML layout.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public sealed partial class OwnerUpcomingTripPage : ContentPage
    {
        public OwnerUpcomingTripPage()
        {
            // Builds the controls from the paired XAML; named elements stay null until this runs.
            InitializeComponent();
        }

    }
}
