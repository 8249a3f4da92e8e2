/*
 * Code-behind for a Xamarin.Forms popup that wires the view model's agree-to-send-forgot-password
 * command to its button once the XAML is built.
 */
using System.Reactive.Disposables;
using Dalberex.Modules.Identity.ViewModels.Login;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SendForgotPasswordPopUp : SendForgotPasswordPopUpBase
    {
        public SendForgotPasswordPopUp()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named button; the binding is
            // disposed with ViewBindings.
            this.BindCommand(ViewModel, vm => vm.AgreeToSendForgotPasswordCommand, x => x.AgreeToSendForgotPasswordButton)
                .DisposeWith(ViewBindings);
        }
    }
}
