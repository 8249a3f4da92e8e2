/*
 * Forwards each tapped vehicle row to the view model's selection command on the main thread, then
 * clears the list's selection; both subscriptions live in ViewBindings.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class OwnerProfilePage : Core.FE.XAM.Pages.Reactive.ReactiveContentPage<ViewModels.OwnerProfilePageViewModel>
    {
        public OwnerProfilePage()
        {
            InitializeComponent();

            // Items of another type become null through the as cast and are still passed to the
            // command.
            VehiclesListView
                .Events()
                .ItemTapped
                .Select(x => x.Item as Models.Specs.Vehicle.BrowseVehicleDetails)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, x => x.ViewModel.SelectedVehicleCommand)
                .DisposeWith(ViewBindings);

            // Resetting SelectedItem leaves no row highlighted, so the same vehicle can be tapped
            // again.
            VehiclesListView
                .Events()
                .ItemSelected
                .Select(_ => System.Reactive.Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => VehiclesListView.SelectedItem = null)
                .DisposeWith(ViewBindings);
        }
    }
}
