/*
 * Keeps three buttons on an invoice transaction details page in step with whether their view model
 * commands can run. The constructor loads the XAML, reads a shared inactive opacity, then
 * subscribes each button to its command's CanExecute stream, with every subscription tied to
 * ViewBindings.
 */
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Payment.ViewModels.Driver;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Xamarin.Forms;

namespace Dalberex.Modules.Payment.Views.Driver
{
    public sealed partial class DrarinoInvoiceTransactionDetailsPage : ReactiveContentPage<DrarinoInvoiceTransactionDetailsPageViewModel>
    {
        public DrarinoInvoiceTransactionDetailsPage()
        {
            // This must run first so the named buttons exist before the subscriptions below reach
            // them.
            InitializeComponent();

            // The cast needs this app resource to hold a boxed double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) treats the button as active before any view model emits, and
            // DistinctUntilChanged calls ToggleVisibility only when the value flips.
            this.WhenAnyObservable(x => x.ViewModel.GoToDetailsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(
                    canExecute =>
                    {
                        GoToDetailsButton.ToggleVisibility(canExecute, inactiveOpacity);
                    }
                )
                .DisposeWith(ViewBindings);

            // Same pattern as the details button.
            this.WhenAnyObservable(x => x.ViewModel.HowFawryPaymentWorksCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(
                    canExecute =>
                    {
                        HowFawryPaymentWorksButton.ToggleVisibility(canExecute, inactiveOpacity);
                    }
                )
                .DisposeWith(ViewBindings);

            // Same pattern as the details button.
            this.WhenAnyObservable(x => x.ViewModel.LatePaymentPolicyCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(
                    canExecute =>
                    {
                        LatePaymentPolicyButton.ToggleVisibility(canExecute, inactiveOpacity);
                    }
                )
                .DisposeWith(ViewBindings);
        }
    }
}
