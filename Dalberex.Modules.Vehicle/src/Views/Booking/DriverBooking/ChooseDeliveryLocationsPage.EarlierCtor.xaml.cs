/*
 * Shows a map for choosing delivery locations; the constructor builds the view and applies the
 * shared map style, and Init keeps the map centred on the view model's address while the page is
 * active.
 */
namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Core.FE.XAM.Pages.Reactive;
    using Dalberex.Common.Models.Address;
    using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
    using ReactiveUI;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using MapStyle = Dalberex.Common.Constants.MapStyle;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ChooseDeliveryLocationsPage : ReactiveContentPage<ChooseDeliveryLocationsPageViewModel>
    {
        public ChooseDeliveryLocationsPage()
        {
            this.InitializeComponent();
            // The style is skipped when Map is null, since there is nothing to style.
            if (this.Map != null)
            {
                this.Map.MapStyle = MapStyle.Get();
            }
        }

        protected override Task Init()
        {
            // The binding lasts only while the page is active and is disposed on deactivation.
            this.WhenActivated(
                disposables =>
                    {
                        // Null addresses are dropped, so the map keeps its last centre.
                        this.WhenAnyValue(v => v.ViewModel.CenterMapToAddress)
                            .Where(a => a != null)
                            .Select(a => (a, true))
                            .BindTo(this, v => v.Map.CenteredToAddress)
                            .DisposeWith(disposables);
                    });

            // Nothing is awaited, so a finished task is returned.
            return Task.CompletedTask;
        }
    }
}
