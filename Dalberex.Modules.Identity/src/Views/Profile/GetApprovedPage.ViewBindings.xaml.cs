/*
 * Wires the page's controls to its view model when InitializeViewBindings runs. Busy state drives
 * the loading popup, and the view model's text drives the page title. Each navigation command's
 * CanExecute stream drives a matching image and button. The IsDrarino flag also sets the
 * visibility of the driving-licence and payment-method buttons.
 */
using System;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.Profile;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class GetApprovedPage : ReactiveContentPage<GetApprovedPageViewModel>
    {
        partial void InitializeViewBindings()
        {
            // This single value is passed to every ToggleVisibility call, so all items whose
            // command cannot run share one inactive opacity.
            var inactiveOpacity = 0.3;

            // WhenAnyValue also emits the current IsBusy value on subscription, so the popup state
            // is set once at binding time and again on each change.
            this.WhenAnyValue(e => e.ViewModel.IsBusy)
                .Subscribe(canExecute => XamarinLoadingPopupDialogService.ToggleLoadingPopup(canExecute));

            this.WhenAnyValue(e => e.ViewModel.GetApprovedToText)
                .Subscribe(text => Title = text);

            // WhenAnyObservable switches to the new command's CanExecute stream whenever ViewModel
            // is replaced. Each command is observed twice: once for its image and once for its
            // button.
            this.WhenAnyObservable(e => e.ViewModel.GoToProfileEditPageCommand.CanExecute)
                .Subscribe(canExecute => GoToProfileEditPageImage.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToProfileEditPageCommand.CanExecute)
                .Subscribe(canExecute => GoToProfileEditPageButton.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToVerifyAccountPageCommand.CanExecute)
                .Subscribe(canExecute => GoToVerifyAccountPageImage.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToVerifyAccountPageCommand.CanExecute)
                .Subscribe(canExecute => GoToVerifyAccountPageButton.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToDrivingLicensePageCommand.CanExecute)
                .Subscribe(canExecute => GoToDrivingLicensePageImage.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToDrivingLicensePageCommand.CanExecute)
                .Subscribe(canExecute => GoToDrivingLicensePageButton.ToggleVisibility(canExecute, inactiveOpacity));

            // This button is driven by both this flag and the command's CanExecute stream, while
            // its image follows only CanExecute.
            this.WhenAnyValue(e => e.ViewModel.IsDrarino)
                .Subscribe(IsDrarino => GoToDrivingLicensePageButton.IsVisible = IsDrarino);

            this.WhenAnyObservable(e => e.ViewModel.GoToPreferredPaymentMethodPageCommand.CanExecute)
                .Subscribe(canExecute => GoToPreferredPaymentMethodPageImage.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToPreferredPaymentMethodPageCommand.CanExecute)
                .Subscribe(canExecute => GoToPreferredPaymentMethodPageButton.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyValue(e => e.ViewModel.IsDrarino)
                .Subscribe(IsDrarino => GoToPreferredPaymentMethodPageButton.IsVisible = IsDrarino);

            this.WhenAnyObservable(e => e.ViewModel.GoToExtraInfoPageCommand.CanExecute)
                .Subscribe(canExecute => GoToExtraInfoPageImage.ToggleVisibility(canExecute, inactiveOpacity));

            this.WhenAnyObservable(e => e.ViewModel.GoToExtraInfoPageCommand.CanExecute)
                .Subscribe(canExecute => GoToExtraInfoPageButton.ToggleVisibility(canExecute, inactiveOpacity));

            // The page's OnAppearingCommand is reassigned whenever the view model exposes a
            // different GetApprovedCommand instance.
            this.WhenAnyValue(e => e.ViewModel.GetApprovedCommand)
                .Subscribe(command => OnAppearingCommand = command);
        }
    }
}
