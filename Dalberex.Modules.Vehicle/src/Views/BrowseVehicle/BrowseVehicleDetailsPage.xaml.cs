/*
 * Shows a vehicle's details and keeps the page's controls in step with its view model and app
 * events. The constructor subscribes to car-location events, which move the map pin and span, and
 * Destroy removes that subscription. Four view-model commands each drive one control through
 * ToggleVisibility with a shared inactive opacity.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Events;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Prism.Events;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle {

    public sealed partial class BrowseVehicleDetailsPage : ReactiveContentPage<BrowseVehicleDetailsPageViewModel>, IDestructible {

        private readonly IEventAggregator _eventAggregator;

        public BrowseVehicleDetailsPage(IEventAggregator eventAggregator) {

            _eventAggregator = eventAggregator;

            InitializeComponent();

            // Delivered on the UI thread because the handler updates the LocMap control.
            _eventAggregator.GetEvent<CarLocationUpdatedEvent>()
                            .Subscribe(UpdateMapSpan, ThreadOption.UIThread);

            // The unboxing cast throws if the resource is missing or is not a double.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) sets the control's state before the command reports, and
            // DistinctUntilChanged drops repeated values, so ToggleVisibility runs only on
            // changes; the three blocks below follow the same pattern.
            this.WhenAnyObservable(x => x.ViewModel.ViewItemsDetailsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => VehicleImagesCarousel.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ShowOtherFeaturesCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ShowOtherFeaturesButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ShowMapDialogCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ShowMapDialogButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.OpenOwnerProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenOwnerProfileButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }

        private void UpdateMapSpan(Address address) {
            MapSpanHelpers.SetPinAndMapSpan(LocMap, address);
        }

        /// <summary>
        /// Prism calls this when the page is torn down, so location events stop reaching a
        /// discarded page.
        /// </summary>
        public void Destroy() {
            _eventAggregator.GetEvent<CarLocationUpdatedEvent>()
                            .Unsubscribe(UpdateMapSpan);
        }
    }
}
