/*
 * Keeps the look of the trip card's action buttons in step with whether the view model's commands
 * can run. The constructor subscribes to each command's CanExecute stream and passes every change
 * to the matching button's ToggleVisibility, along with one inactive opacity read from the app
 * resources. Some commands feed more than one button, so those buttons change together. Every
 * subscription is added to ViewBindings and is disposed with it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.DriverPages;
using Humanizer;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OngoingTripCard : Core.FE.XAM.Pages.Reactive.ReactiveContentView<OnGoingTripPageViewModel>
    {
        public OngoingTripCard()
        {
            // This must run before the subscriptions below, because StartWith emits as soon as a
            // subscription is made and the named buttons are touched at that moment.
            InitializeComponent();
            
            // Read once and shared by every button. The cast requires the resource to hold a boxed
            // double, so a missing key or a value of another type throws here and the card is
            // never built.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];

            // WhenAnyObservable follows ViewModel and switches to the new command's CanExecute
            // whenever the view model is replaced. StartWith(true) treats the button as active
            // until a real value arrives. DistinctUntilChanged drops repeated values, so a
            // sequence of true, true, false leads to only two ToggleVisibility calls.
            this.WhenAnyObservable(x => x.ViewModel.OpenBrowseCarsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenBrowseCarsButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.OpenEndTripInstructionCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenEndTripInstructionButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            // OpenGoogleMapsCommand also drives the pick-up map button below, so the drop-off and
            // pick-up map buttons always share a state.
            this.WhenAnyObservable(x => x.ViewModel.OpenGoogleMapsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenGoogleMapsForDropOffButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenDropOffDeliveryLocationCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenDropOffDeliveryLocationButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // This is a second, separate subscription to the command used for the drop-off map
            // button, with its own initial true.
            this.WhenAnyObservable(x => x.ViewModel.OpenGoogleMapsCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenGoogleMapsForPickUpButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenPickupDeliveryLocationCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenPickupDeliveryLocationButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.CallServiceCenterContactCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => CallServiceCenterContactButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenPaymentAreaCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenPaymentAreaButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenInspectionAreaCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenInspectionAreaButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // The owner's image, label and name buttons all use OpenOwnerProfileCommand, so all
            // three turn active or inactive together.
            this.WhenAnyObservable(x => x.ViewModel.OpenOwnerProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenOwnerProfileImageButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenOwnerProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenOwnerProfileLabelButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.OpenOwnerProfileCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => OpenOwnerProfileNameButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            this.WhenAnyObservable(x => x.ViewModel.CallOwnerCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => CallOwnerButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            // Any further button bound this way needs the same StartWith, DistinctUntilChanged and
            // DisposeWith steps to start active, skip repeated values and be disposed with the
            // others.
            this.WhenAnyObservable(x => x.ViewModel.ContactSupportCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ContactSupportButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}
