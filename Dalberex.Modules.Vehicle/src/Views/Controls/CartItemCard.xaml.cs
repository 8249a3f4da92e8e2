/*
 * Card for a cart item that opens its expander whenever the bound item is not successfully booked.
 * Once the expand animation should be over, it makes the expander re-measure its content.
 */
using System;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using System.Reactive.Disposables;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class CartItemCard : ReactiveContentView<CartItem>
    {
        public CartItemCard ()
		{
			InitializeComponent ();

            // Throttle waits AnimationLength + 1 ms after the last expand, so several false values
            // in that window cause one resize. AnimationLength is read only once, here.
            this.WhenAnyValue(vm => vm.ViewModel.IsSuccessfullyBooked)
                .Where(isSuccessfullyBooked => isSuccessfullyBooked == false)
                .Select(_ => Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SubscribeOn(RxApp.MainThreadScheduler)
                .Do(_ =>
                {
                    MainExpander.IsExpanded = true;
                })
                .Throttle(TimeSpan.FromMilliseconds(MainExpander.AnimationLength + 1))
                .ObserveOn(RxApp.MainThreadScheduler)
                .SubscribeOn(RxApp.MainThreadScheduler)
                 .Subscribe(_ =>
                 {
                     // Throttle emits off the UI thread, so the second ObserveOn is needed before
                     // touching the expander.
                     MainExpander.ForceUpdateSize();
                 })
                 .DisposeWith(ViewBindings);
        }
    }
}
