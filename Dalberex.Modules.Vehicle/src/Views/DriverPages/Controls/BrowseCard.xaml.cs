/*
 * Shows the vehicle list for the browsing view model and wires it to commands: a tapped item goes
 * to SelectedVehicleDetailCommand, and pull-to-refresh goes to RefreshVehiclesCommand. The list is
 * dimmed while the detail command cannot execute. A scroll handler hides the element bound to
 * ViewShouldHidden once the list scrolls past a fixed offset, and shows it again above that
 * offset.
 */
using Dalberex.Common.Models.Booking;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using DynamicData.Binding;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Controls
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public sealed partial class BrowseCard : ReactiveContentView<BrowsingVehiclesPageViewModel>
    {
        /// <summary>
        /// Holds an outside element that ListView_Scrolled hides and shows; while it is null,
        /// scrolling changes nothing.
        /// </summary>
        public static readonly BindableProperty ViewShouldHiddenProperty = BindableProperty.Create(nameof(ViewShouldHidden), typeof(VisualElement), typeof(BrowseCard), null, BindingMode.OneWay, propertyChanged: null);

        public VisualElement ViewShouldHidden
        {
            get => (VisualElement) GetValue(ViewShouldHiddenProperty);
            set => SetValue(ViewShouldHiddenProperty, value);
        }

        private double _lastIndex = 0;

        private double? _viewShouldHiddenHeight;

        public BrowseCard()
        {
            InitializeComponent();


            // The unboxing cast needs this resource to exist and to be a double.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) shows the list at full strength before the command reports anything,
            // and DistinctUntilChanged skips repeated states.
            this.WhenAnyObservable(x => x.ViewModel.SelectedVehicleDetailCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    VehiclesListView.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            // The `as` cast passes null to the command for any item that is not a VehicleSummary.
            VehiclesListView.Events().ItemTapped
                .Select(x => x.Item as VehicleSummary)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, x => x.ViewModel.SelectedVehicleDetailCommand)
                .DisposeWith(ViewBindings);

            VehiclesListView.Events().Refreshing
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.ViewModel.RefreshVehiclesCommand)
                .DisposeWith(ViewBindings);
        }

        private void ListView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (ViewShouldHidden == null) return;
            if (sender is not ListView listView) return;

            // This is true while the height is null or at most -1, so it is normally measured only
            // once.
            if (_viewShouldHiddenHeight is not > -1)
            {
                if (ViewShouldHidden.IsVisible)
                {
                    _viewShouldHiddenHeight = ViewShouldHidden.Height;
                }
                else
                {
                    // The element is shown briefly so its Height can be read, then hidden again.
                    ViewShouldHidden.IsVisible = true;
                    _viewShouldHiddenHeight = ViewShouldHidden.Height;
                    ViewShouldHidden.IsVisible = false;
                }
            }

            // Past 214 scroll units, a visible element is hidden.
            if (e.ScrollY > 214)
            {
                if (ViewShouldHidden.IsVisible)
                {
                    ViewShouldHidden.IsVisible = false;

                    object first = null;
                    if (listView.ItemsSource != null)
                    {
                        var enumerator = listView.ItemsSource.GetEnumerator();
                        // MoveNext runs twice, so this takes the second item; with fewer than two
                        // items nothing is scrolled.
                        if (enumerator.MoveNext() && enumerator.MoveNext()) first = enumerator.Current;
                    }

                    if (first == null) return;
                    listView.ScrollTo(first, ScrollToPosition.Start, false);
                }
            }
            else if (e.ScrollY <= 214)
            {
                // At or below the threshold, the element is shown again.
                if (!ViewShouldHidden.IsVisible) ViewShouldHidden.IsVisible = true;
            }
        }
    }
}
