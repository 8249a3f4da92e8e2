/*
 * Mirrors whether each of eight view-model commands can run onto the matching named button on the
 * driver profile page. The constructor builds one subscription per command, and each one passes
 * that command's current state, plus a shared inactive-opacity value, to the button's
 * ToggleVisibility. All subscriptions are added to ViewBindings, so they are disposed together.
 */
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.Profile;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class DriverProfilePage : ReactiveContentPage<DriverProfilePageViewModel>
    {
        public DriverProfilePage()
        {
            // This must run before the subscriptions, because StartWith makes each callback fire
            // at once and the named buttons must already exist.
            InitializeComponent();

            // This is read once and captured by every callback. The cast throws if the resource is
            // missing or is not stored as a double.
            double inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // WhenAnyObservable switches to the new command's stream when ViewModel is replaced.
            // StartWith(true) gives the button a state before any view model exists.
            // DistinctUntilChanged then drops repeats, such as a true from CanExecute that follows
            // the seeded true.
            this.WhenAnyObservable(x => x.ViewModel.CaptureProfilePictureCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.ProfilePictureButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.GoToChangePasswordCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.ChangePasswordButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ProfessionAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.ProfessionAddOrEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.MaritalAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.MaritalAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.FacebookAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.FacebookAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.LinkedInAddEditCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.LinkedInAddEditButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.GoToVerifyAccountCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.GoToVerifyAccountButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // This is the last button and follows the same pattern as the others.
            this.WhenAnyObservable(x => x.ViewModel.GoToDrivingLicenseCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute => this.GoToDrivingLicenseButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}
