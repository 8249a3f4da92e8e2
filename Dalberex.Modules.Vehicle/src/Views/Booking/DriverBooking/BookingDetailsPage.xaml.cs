/*
 * Drives the booking details page's toolbar and action controls from its view model. One
 * subscription watches the booking status and adds or removes a marker toolbar item for the
 * accepted state. Further subscriptions each track one view-model command's CanExecute stream and
 * pass it, with a shared inactive opacity from application resources, to ToggleVisibility on the
 * matching control. All subscriptions are added to ViewBindings.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BookingDetailsPage : ReactiveContentPage<BookingDetailsPageViewModel>
    {
        /// <summary>
        /// All bindings are set up once, after InitializeComponent, so every named control exists
        /// before a subscription touches it.
        /// </summary>
        public BookingDetailsPage()
        {
            InitializeComponent();

            this
                .WhenAnyValue(x => x.ViewModel.BookingStatus)
                .Select(bookingStatus => bookingStatus == BookingStatus.Accepted)
                .Subscribe(isAccepted =>
                {
                    // True adds the marker item; false goes on to find and remove it.
                    if (isAccepted)
                    {
                        ToolbarItems.Add(new ToolbarItem
                        {
                            AutomationId = "AcceptedToolbarItem",
                            IconImageSource = "verified.png"
                        });

                        // Returning here keeps the accepted case from reaching the removal lookup
                        // below.
                        return;
                    }

                    // The removal finds the item only by its AutomationId, so this string must
                    // match the one set when the item is added.
                    var acceptedToolbarItem = ToolbarItems.FirstOrDefault(toolbarItem => toolbarItem.AutomationId == "AcceptedToolbarItem");
                    // Null when no marker was ever added, for example when the first status seen
                    // is not Accepted.
                    if (acceptedToolbarItem != null)
                    {
                        ToolbarItems.Remove(acceptedToolbarItem);
                    }
                })
                .DisposeWith(ViewBindings);

            // Read once and shared by every subscription below; the unboxing cast throws if the
            // resource holds anything other than a double.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) passes true to the control before the command reports anything, and
            // DistinctUntilChanged drops repeats, so CanExecute values false, false, true lead to
            // ToggleVisibility calls with true, false, true.
            this
                .WhenAnyObservable(x => x.ViewModel.OpenVehicleDetailsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenVehicleDetailsNameButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // The same command also drives the reviews button through its own separate
            // subscription.
            this
                .WhenAnyObservable(x => x.ViewModel.OpenVehicleDetailsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenVehicleDetailsReviewsButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.HowFawryWorksCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => HowFawryWorksButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // The retry payment control follows its command with the same start and repeat
            // handling as the buttons.
            this
                .WhenAnyObservable(x => x.ViewModel.RetryPaymentCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => RetryPaymentControl.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.ExtendTripCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ExtendTripButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.GoToOwnerProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => GoToOwnerProfileButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.OpenFacebookProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenFacebookProfileButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this
                .WhenAnyObservable(x => x.ViewModel.OpenLinkedInProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenLinkedInProfileButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // The change payment method control is handled like the others, ending the set of
            // bindings.
            this
                .WhenAnyObservable(x => x.ViewModel.ChangePaymentMethodCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ChangePaymentMethodControl.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}
