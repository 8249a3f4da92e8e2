/*
 * Wires the favorite vehicles page to its view model through reactive subscriptions, each disposed
 * with ViewBindings. View-model refresh and favorites state drive whether the list or the empty
 * label shows, the details command's availability drives the list's active look, and list taps and
 * pull-to-refresh gestures invoke the view-model commands.
 */
using Dalberex.Common.Models.Booking;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class FavoriteVehiclesPage : ReactiveContentPage<FavoriteVehiclesPageViewModel>
	{
		public FavoriteVehiclesPage()
		{
			InitializeComponent();

			// While refreshing, the list stays visible even with no favorites; otherwise exactly
			// one of list and label shows, e.g. (false, false) shows only the empty label.
			this.WhenAnyValue(x => x.ViewModel.IsRefreshing, x => x.ViewModel.HasFavoriteVehicles)
			    .Subscribe(changed =>
			               {
				               if (changed.Item1)
				               {
					               VehiclesListView.IsVisible = true;
					               EmptyLabel.IsVisible       = false;
				               }
				               else
				               {
					               VehiclesListView.IsVisible = changed.Item2;
					               EmptyLabel.IsVisible       = !changed.Item2;
				               }
			               })
			    .DisposeWith(ViewBindings);

			var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

			// StartWith(true) gives the list its active state before CanExecute first emits, and
			// DistinctUntilChanged skips repeated values.
			this.WhenAnyObservable(x => x.ViewModel.GoToVehiclesDetailsCommand.CanExecute)
			    .StartWith(true)
			    .DistinctUntilChanged()
			    .Subscribe(canExecute => VehiclesListView.ToggleVisibility(canExecute, inactiveOpacity))
			    .DisposeWith(ViewBindings);

			VehiclesListView.Events()
			                .ItemTapped
			                .Select(x => x.Item as VehicleSummary)
			                .ObserveOn(RxApp.MainThreadScheduler)
			                .InvokeCommand(this, x => x.ViewModel.GoToVehiclesDetailsCommand)
			                .DisposeWith(ViewBindings);
			
			VehiclesListView.Events()
			                .Refreshing
			                .Select(_ => Unit.Default)
			                .InvokeCommand(this, x => x.ViewModel.RefreshFavoriteVehiclesCommand)
			                .DisposeWith(ViewBindings);
		}
	}
}
