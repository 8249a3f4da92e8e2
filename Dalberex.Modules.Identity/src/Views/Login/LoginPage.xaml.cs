/*
 * Connects the login page's buttons to its view model. The skip, forgot-password and sign-up
 * buttons each pass their command's CanExecute state, with a shared opacity, to a visibility
 * helper. The login button is bound straight to its command. Every subscription is added to
 * ViewBindings for disposal.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.ViewModels.Login;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Core.FE.XAM.Utilities.VisualElementUtilities;

namespace Dalberex.Modules.Identity.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class LoginPage : ReactiveContentPage<LoginPageViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();

            // The resource must exist and hold a boxed double, or the constructor throws.
            double inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // StartWith(true) runs the button toggle once before the command reports anything.
            // DistinctUntilChanged drops repeats, so true, true, false toggles only twice.
            this.WhenAnyObservable(x => x.ViewModel.SkipCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    SkipCommandButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            this.WhenAnyObservable(x => x.ViewModel.ForgotPasswordCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    ForgotPasswordButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);

            // Unlike the other buttons, the login button uses a direct command binding rather than
            // the opacity helper.
            this.BindCommand(ViewModel, x => x.LoginCommand, x => x.LoginButton)
                .DisposeWith(ViewBindings);

            // Same pattern as the skip button.
            this.WhenAnyObservable(x => x.ViewModel.GoToSignUpCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                {
                    SignUpButton.ToggleVisibility(canExecute, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);
        }
    }
}
