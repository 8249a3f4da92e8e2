/*
 * Recenters the page's map whenever its view model sends an area message, sizing the visible
 * region from the area's corner points and falling back to a small default span when they are
 * missing.
 */
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Dalberex.Common.Helpers;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.Models.Address;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CarLocationPage
    {
        public CarLocationPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<CarLocationPageViewModel, GpsArea>(this, "AddressLoc", (sender, center) =>
            {

                // Top minus bottom latitude, e.g. 52.6 − 52.4 gives 0.2 degrees; any missing point
                // yields 0.01.
                var latitudeDelta = center?.LocationBoundary?.TopLeftPoint?.Lat - center?.LocationBoundary?.BtmRightPoint?.Lat ?? 0.01;
                var longitudeDelta = center?.LocationBoundary?.BtmRightPoint?.Lon - center?.LocationBoundary?.TopLeftPoint?.Lon ?? 0.01;
                // A missing area centers on the default Position.
                map.MoveToRegion(new MapSpan(center?.Center.ToFormsMapPosition() ?? new Position(), latitudeDelta, longitudeDelta));
            });
        }
    }
}
