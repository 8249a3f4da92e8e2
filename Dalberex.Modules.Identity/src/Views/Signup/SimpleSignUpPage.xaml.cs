/*
 * Wires the view model's phone-number verification command to the page's button when the page is
 * constructed.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SimpleSignUpPage : Core.FE.XAM.Pages.Reactive.ReactiveContentPage<ViewModels.SignUp.SimpleSignUpPageViewModel>
    {
        public SimpleSignUpPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent so the button exists; the binding is released when
            // ViewBindings is disposed.
            this.BindCommand(ViewModel, x => x.VerifyPhoneNumberCommand, x => x.VerifyPhoneNumberButton)
                .DisposeWith(ViewBindings);
        }
    }
}
