/*
 * Connects a tabbed vehicle list page to its view model through reactive subscriptions set up once
 * in the constructor. Streams of whether each command can run dim or show the header's right
 * action, the get-approved button, the list and the browse button. Taps on the list run vehicle
 * selection, each selection is cleared, and pull-to-refresh runs the refresh command. Every
 * subscription is tied to ViewBindings so it ends with the view's bindings.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VehicleListPage : ReactiveTabbedContentPage<VehicleListPageViewModel>
    {
        public VehicleListPage()
        {
            InitializeComponent();
            // The resource is unboxed to a double, so construction throws if the key is missing or
            // holds another type.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // RightCommand can be replaced, so each new command's CanExecute is followed; a null
            // command or one that is not an IReactiveCommand counts as unavailable.
            Header.WhenAnyValue(x => x.RightCommand)
                .Select(command => (command as IReactiveCommand)?.CanExecute ?? Observable.Return(false))
                .Subscribe(observable => observable.Subscribe(canExecute => Header.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings)).DisposeWith(ViewBindings);
            
            // StartWith(true) shows the button before the view model or command emits, and
            // DistinctUntilChanged skips repeated toggles.
            this.WhenAnyObservable(x => x.ViewModel.OpenGetApprovedScreenCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => GetApprovedButton.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenGetApprovedScreenCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => GetApprovedButton.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings);
            
            // The list is dimmed whenever the refresh command cannot run.
            this.WhenAnyObservable(x => x.ViewModel.RefreshVehiclesCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => VehicleList.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.RefreshVehiclesCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => VehicleList.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenBrowsePageCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenBrowsePageButton.ToggleVisibility(canExecute, inactiveOpacity)).DisposeWith(ViewBindings);
            
            // Tapped items that are not MyVehicle become null through the cast and are still
            // passed to the command.
            VehicleList.Events().ItemTapped
                .Select(x => x.Item as MyVehicle)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, x => x.ViewModel.SelectedVehicleCommand).DisposeWith(ViewBindings);
            
            // Clearing SelectedItem drops the selection highlight after every selection.
            VehicleList.Events().ItemSelected
                .Select(_ => Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => VehicleList.SelectedItem = null).DisposeWith(ViewBindings);
            
            // The refresh command is invoked without ObserveOn, on the thread that raised
            // Refreshing.
            VehicleList.Events().Refreshing
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.ViewModel.RefreshVehiclesCommand).DisposeWith(ViewBindings);
        }
    }
}
