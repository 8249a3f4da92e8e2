/*
 * Wires the vehicle list page to its view model for as long as the page is active. List selection,
 * items and pull-to-refresh follow the view model one way. The search bar runs the search command
 * and shows busy while it executes. Dismissing the grid's popup or completing the search bar
 * passes false to ShowSearch.
 */
#nullable enable
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VehicleListPage : ReactiveTabbedContentPage<VehicleListPageViewModel>
    {

        public VehicleListPage()
        {
            InitializeComponent();
            
            // Every binding and subscription joins the activation's disposables, so each
            // activation starts fresh and deactivation detaches them all.
            this.WhenActivated(disposables =>
            {
                this.OneWayBind(ViewModel, vm => vm.Select, v => v.listView.SelectedItem).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.ListItems, v => v.listView.ItemsSource).DisposeWith(disposables);
                this.OneWayBind(ViewModel, vm => vm.RefreshCommand, v => v.listView.RefreshCommand).DisposeWith(disposables);

                this.OneWayBind(ViewModel, vm => vm.SearchCommand, v => v.searchBar.SearchCommand).DisposeWith(disposables);
                // Tracks the current ViewModel's IsExecuting stream and follows a replaced
                // ViewModel.
                this.WhenAnyObservable(v => v.ViewModel!.SearchCommand.IsExecuting)
                    .BindTo(this, v => v.searchBar.IsBusy)
                    .DisposeWith(disposables);
                
                // Disposal runs the remove lambda, unhooking PopupDismissed from the grid.
                Observable
                    .FromEventPattern(h => grid.PopupDismissed += h, h => grid.PopupDismissed -= h)
                    .Select(_ => false)
                    .InvokeCommand(ViewModel, vm => vm!.ShowSearch)
                    .DisposeWith(disposables);
                Observable
                    .FromEventPattern(h => searchBar.Completed += h, h => searchBar.Completed -= h)
                    .Select(_ => false)
                    .InvokeCommand(ViewModel, vm => vm!.ShowSearch)
                    .DisposeWith(disposables);
            });
        }
    }
}
