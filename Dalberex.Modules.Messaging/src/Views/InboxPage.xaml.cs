/*
 * Wires the inbox page to InboxPageViewModel through ReactiveUI. Guest and notification state
 * decide which controls are visible, and list taps, selections and pull-to-refresh are turned into
 * commands or UI resets. Every subscription is added to ViewBindings so that all of them are
 * disposed together.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Controls;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Messaging.Resources;
using Dalberex.Modules.Messaging.ViewModels;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Messaging.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class InboxPage : ReactiveTabbedContentPage<InboxPageViewModel>
    {
        public InboxPage() : base()
        {
            InitializeComponent();

            this
                .WhenAnyValue(
                    x => x.ViewModel.IsGuest,
                    x => x.ViewModel.HasNotifications)
                .Subscribe(changed =>
                {
                    (var isGuest, var hasNotifications) = changed;
                    this.GuestInfoLabel.IsVisible = isGuest;
                    this.GoToLoginButton.IsVisible = isGuest;
                    this.GoToRegistrationButton.IsVisible = isGuest;

                    // Guests always see the empty-state image and label; for a signed-in user with
                    // hasNotifications false, they show above a visible but empty list.
                    bool isInfoShown = isGuest || !hasNotifications;
                    this.NoMessagesImage.IsVisible = isInfoShown;
                    this.NoMessagesLabel.IsVisible = isInfoShown;

                    this.NotificationsList.IsVisible = !isGuest;
                })
                .DisposeWith(ViewBindings);

            // Each tap passes the tapped item cast to MyNotification, or null for any other item
            // type, to NotificationSelectedCommand on the main thread.
            this.NotificationsList
                .Events()
                .ItemTapped
                .Select(x => x.Item as Models.Observables.MyNotification)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, x => x.ViewModel.NotificationSelectedCommand)
                .DisposeWith(ViewBindings);

            // Clearing SelectedItem after every selection keeps no row highlighted.
            this.NotificationsList
                .Events()
                .ItemSelected
                .Select(_ => Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => this.NotificationsList.SelectedItem = null)
                .DisposeWith(ViewBindings);

            // Pull-to-refresh invokes RefreshNotificationsCommand without first switching to the
            // main thread scheduler.
            this.NotificationsList
                .Events()
                .Refreshing
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.ViewModel.RefreshNotificationsCommand)
                .DisposeWith(ViewBindings);
        }
    }
}
