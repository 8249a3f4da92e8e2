/*
 * Code-behind of a XAML page typed to DriverEndTripDetailsPageViewModel, whose constructor only
 * loads the page's markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverEndTripDetailsPage : ReactiveContentPage<DriverEndTripDetailsPageViewModel>
    {
        public DriverEndTripDetailsPage()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
