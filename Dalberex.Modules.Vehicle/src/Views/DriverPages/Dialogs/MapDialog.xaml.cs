/*
 * Keeps a map's pin and visible region on the car's latest location, which arrives as an Address
 * through the event aggregator. The constructor subscribes and Destroy unsubscribes, so the owner
 * should call Destroy when the view is discarded.
 */
using Dalberex.Common.Helpers;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Events;
using Prism.Events;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Dialogs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapDialog : global::Xamarin.Forms.ContentView {
        private readonly IEventAggregator _eventAggregator;

        public MapDialog(IEventAggregator eventAggregator) {
            _eventAggregator = eventAggregator;
            InitializeComponent();
            // UIThread dispatch lets the handler change the map even when the event is published
            // from a background thread.
            _eventAggregator.GetEvent<CarLocationUpdatedEvent>().Subscribe(UpdateMapSpan, ThreadOption.UIThread);
        }

        private void UpdateMapSpan(Address address) {
            MapSpanHelpers.SetPinAndMapSpan(LocMap, address);
        }

        /// <summary>
        /// Unsubscribe uses the same handler delegate passed to Subscribe.
        /// </summary>
        public void Destroy() {
            _eventAggregator.GetEvent<CarLocationUpdatedEvent>().Unsubscribe(UpdateMapSpan);
        }
    }
}
