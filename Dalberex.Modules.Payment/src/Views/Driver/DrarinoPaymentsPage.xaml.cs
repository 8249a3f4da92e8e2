/*
 * Binds a Xamarin.Forms page to its view model with ReactiveUI: two view-model flags decide which
 * guest, empty-state and list elements show, and list taps, selections and pull-to-refresh feed
 * commands or handlers. Every subscription is added to ViewBindings, so all are disposed together.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Dalberex.Modules.Payment.ViewModels.Driver;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dalberex.Modules.Payment.Views.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DrarinoPaymentsPage
    {
        public DrarinoPaymentsPage()
        {
            InitializeComponent();
            
            // Both flags are combined into one tuple, so visibility is recomputed whenever either
            // changes.
            this.WhenAnyValue(x => x.ViewModel.IsGuest, x => x.ViewModel.HasPayments,
                    (guest, payment) => (guest, payment))
                .Subscribe(changed =>
                {
                    (bool guest, bool payments) = changed;
                    GuestInfoLabel.IsVisible = guest;
                    GoToLoginButton.IsVisible = guest;
                    GoToRegistrationButton.IsVisible = guest;

                    // The empty-state image shows for guests or when there are no payments; for
                    // example, a signed-in user with no payments sees it above a visible list.
                    bool anyNotificationExist = guest || !payments;
                    NoPaymentsImage.IsVisible = anyNotificationExist;
                    NoPaymentsLabel.IsVisible = anyNotificationExist;
                    NotificationsList.IsVisible = !guest;
                })
                .DisposeWith(ViewBindings);
            
            NotificationsList.Events()
                .ItemTapped
                .Select(x => x.Item as Models.Observables.DrarinoTransaction)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, x => x.ViewModel!.TransactionSelectedCommand)
                .DisposeWith(ViewBindings);

            NotificationsList.Events()
                .ItemSelected
                .Select(_ => System.Reactive.Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The selection is cleared right after each selection, so no row stays
                    // highlighted.
                    NotificationsList.SelectedItem = null;
                })
                .DisposeWith(ViewBindings);

            // There is no ObserveOn here, unlike the other handlers, so the command is invoked on
            // whichever thread raised the event.
            NotificationsList.Events()
                .Refreshing
                .Select(_ => System.Reactive.Unit.Default)
                .InvokeCommand(this, x => x.ViewModel!.RefreshTransactionsCommand)
                .DisposeWith(ViewBindings);
        }
    }
}
