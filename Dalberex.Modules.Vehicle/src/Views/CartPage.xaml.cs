/*
 * Reflects the view model's command state in the cart page's clear button and loading indicator.
 * Each stream starts at false and drops repeated values, so the controls start inactive and change
 * only on real transitions. Both subscriptions are disposed through ViewBindings.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartPage : ReactiveContentPage<CartPageViewModel>
    {
        public CartPage()
        {
            InitializeComponent();
            // The cast requires this resource to be stored as a double.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];
            // WhenAnyObservable follows the command of whichever ViewModel is currently set.
            this
                .WhenAnyObservable(x => x.ViewModel.ClearCartCommand.CanExecute)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    VisualElementUtilities.ToggleVisibility(ClearCartButton, canExecute, inactiveOpacity);
                }).DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.RefreshCartItemsFromCartCommand.IsExecuting)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    // The indicator is visible and spinning only while the refresh command is
                    // executing.
                    LoadingIndicator.IsVisible = canExecute;
                    LoadingIndicator.IsRunning = canExecute;
                }).DisposeWith(ViewBindings);
        }
    }
}
