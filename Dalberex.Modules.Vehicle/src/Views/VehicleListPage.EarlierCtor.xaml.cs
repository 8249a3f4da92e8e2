/*
 * Keeps the vehicle list page in step with its view model. Command CanExecute streams drive the
 * visibility of the header, buttons and list. Item taps open a vehicle profile, selections are
 * cleared at once, and each appearance runs the view model's appearing command. All subscriptions
 * are held in ViewBindings and end when it is disposed.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class VehicleListPage : ReactiveTabbedContentPage<VehicleListPageViewModel>
	{
		/// <summary>
		/// ViewModel is read directly here rather than through WhenAny, so it must already be set
		/// when the constructor runs, and later swaps of ViewModel are not followed by those
		/// subscriptions.
		/// </summary>
		public VehicleListPage()
		{
			InitializeComponent();

			// One opacity value shared by every ToggleVisibility call below.
			double inactiveOpacity = 0.3;

			// Each emitted item becomes its CanExecute stream, or a single false if it is not an
			// IReactiveCommand. Every inner subscription stays in ViewBindings, so streams from
			// earlier commands keep updating Header too.
			ViewModel.CommandsExecutionStatus
			    .Select(command => (command as IReactiveCommand)?.CanExecute ?? Observable.Return(false))
			    .Subscribe(observable => observable
			        .Subscribe(canExecute => this.Header.ToggleVisibility(canExecute, inactiveOpacity))
			        .DisposeWith(this.ViewBindings))
			    .DisposeWith(this.ViewBindings);

			// WhenAnyObservable re-subscribes whenever ViewModel or the command instance changes.
			this
				.WhenAnyObservable(v => v.ViewModel.OpenGetApprovedScreenCommand.CanExecute)
				.Subscribe(canExecute => this.GetApprovedButton.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(this.ViewBindings);

			this
				.WhenAnyObservable(v => v.ViewModel.OpenGetApprovedScreenCommand.CanExecute)
				.Subscribe(canExecute => this.GetApprovedButton.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(this.ViewBindings);

			this
				.WhenAnyObservable(v => v.ViewModel.OpenAddVehicleCommand.CanExecute)
				.Subscribe(canExecute => this.VehicleList.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(this.ViewBindings);
			
			this
				.WhenAnyObservable(v => v.ViewModel.OpenVehicleProfileCommand.CanExecute)
				.Subscribe(canExecute => this.VehicleList.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(this.ViewBindings);
			
			this
				.WhenAnyObservable(v => v.ViewModel.OpenBrowsePageCommand.CanExecute)
				.Subscribe(canExecute => this.OpenBrowsePageButton.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(this.ViewBindings);

			// Taps on items that are not MyVehicle are dropped before the command is invoked.
			this.VehicleList.Events()
			    .ItemTapped
			    .Select(x => x.Item as MyVehicle)
			    .WhereNotNull()
			    .InvokeCommand(ViewModel.OpenVehicleProfileCommand)
			    .DisposeWith(this.ViewBindings);

			this.VehicleList.Events()
			    .ItemSelected
			    .Select(_ => Unit.Default)
			    .Subscribe(ClearSelection)
			    .DisposeWith(this.ViewBindings);

			this.Events()
			    .Appearing
			    .Select(_ => Unit.Default)
			    .InvokeCommand(ViewModel.AppearingCommand)
			    .DisposeWith(this.ViewBindings);
		}

		/// <summary>
		/// The Unit parameter lets this method be passed straight to Subscribe.
		/// </summary>
		private void ClearSelection(Unit _)
		{
			VehicleList.SelectedItem = null;
		}
	}
}
