/*
 * Keeps eight profile buttons in step with whether their view-model commands can run. On each
 * appearance the page makes sure one ReactiveUI activation block is registered. Each time the page
 * activates, that block subscribes to every command's CanExecute stream and passes each new flag,
 * with a fixed opacity, to ToggleVisibility on the matching button. Deactivation disposes these
 * subscriptions.
 */
using System;
using System.Reactive.Disposables;
using Dalberex.Modules.Identity.ViewModels.Profile;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using ReactiveUI;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class DriverProfilePage : ReactiveContentPage<DriverProfilePageViewModel>
    {
        /// <summary>
        /// Holds what WhenActivated returns; it stays null until the first OnAppearing, and once
        /// set it stops a second registration.
        /// </summary>
        private IDisposable _activationHandle;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The same opacity goes to every button and is captured by each subscription's
            // closure.
            var inactiveOpacity = 0.25;
            
            // OnAppearing runs on every appearance, so without this check each visit would add
            // another activation block and duplicate all eight subscriptions.
            if (_activationHandle == null)
            _activationHandle = this.WhenActivated(disposable =>
            {
                // WhenAnyObservable follows page.ViewModel, so a replaced view model switches to
                // the new command's stream. DisposeWith ties each subscription to this activation.
                this.WhenAnyObservable(page => page.ViewModel.CaptureProfilePictureCommand.CanExecute)
                    .Subscribe(canExecute => ProfilePictureButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);

                this.WhenAnyObservable(page => page.ViewModel.GoToChangePasswordCommand.CanExecute)
                    .Subscribe(canExecute => ChangePasswordButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                this.WhenAnyObservable(page => page.ViewModel.ProfessionAddEditCommand.CanExecute)
                    .Subscribe(canExecute =>
                        ProfessionAddOrEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                this.WhenAnyObservable(page => page.ViewModel.MaritalAddEditCommand.CanExecute)
                    .Subscribe(canExecute => MaritalAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                this.WhenAnyObservable(page => page.ViewModel.FacebookAddEditCommand.CanExecute)
                    .Subscribe(canExecute => FacebookAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                this.WhenAnyObservable(page => page.ViewModel.LinkedInAddEditCommand.CanExecute)
                    .Subscribe(canExecute => LinkedInAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                this.WhenAnyObservable(page => page.ViewModel.GoToVerifyAccountCommand.CanExecute)
                    .Subscribe(canExecute => GoToVerifyAccountButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
                
                // A new button needs its own subscription in this same pattern.
                this.WhenAnyObservable(page => page.ViewModel.GoToDrivingLicenseCommand.CanExecute)
                    .Subscribe(canExecute => GoToDrivingLicenseButton.ToggleVisibility(canExecute, inactiveOpacity))
                    .DisposeWith(disposable);
            });
        }
    }
}
