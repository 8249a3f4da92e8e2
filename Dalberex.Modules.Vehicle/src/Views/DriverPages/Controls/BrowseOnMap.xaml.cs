/*
 * Keeps the map view's redo-search button in step with whether the view model's redo-search
 * command can run.
 */
namespace Dalberex.Modules.Vehicle.Views.DriverPages.Controls
{
    using System;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using Core.FE.XAM.Pages.Reactive;
    using Core.FE.XAM.Utilities;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Dalberex.Modules.Vehicle.ViewModels;
    using Xamarin.CommunityToolkit.Effects;
    using Xamarin.Forms;

    public sealed partial class BrowseOnMap : ReactiveContentView<BrowsingVehiclesPageViewModel>
    {
        public BrowseOnMap()
        {
            // Must run first, since it creates the button the subscription below updates.
            this.InitializeComponent();

            // The cast needs this resource to hold a double.
            var inactiveOpacity = (double)(Application.Current.Resources["InactiveOpacity"]);

            // StartWith(true) sets the button active before the command reports, repeated values
            // are dropped, and the subscription ends with ViewBindings.
            this.WhenAnyObservable(x => x.ViewModel.RedoSearchInThisMapSpanCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => RedoSearchInThisMapSpanButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(this.ViewBindings);
        }
    }
}
