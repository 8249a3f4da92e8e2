/*
 * Xamarin.Forms page code-behind typed to TripsConnectSupportPageViewModel; it only loads its
 * XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using Core.FE.XAM.Pages.Reactive;
    using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
    using Xamarin.Forms.Xaml;
    public sealed partial class TripsConnectSupportPage : ReactiveContentPage<TripsConnectSupportPageViewModel>
    {
        public TripsConnectSupportPage()
        {
            // Named XAML elements are null before this call.
            InitializeComponent();
        }
    }
}
