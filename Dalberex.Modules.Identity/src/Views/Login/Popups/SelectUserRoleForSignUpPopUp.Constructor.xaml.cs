/*
 * Builds the sign-up role popup from its compiled markup, then wires its select button to the view
 * model's select command.
 */
using Dalberex.Modules.Identity.ViewModels.Login;
using Prism;
using ReactiveUI;
using System.Reactive.Disposables;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SelectUserRoleForSignUpPopUp : SelectUserRoleForSignUpPopUpBase
    {
        public SelectUserRoleForSignUpPopUp()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates SelectButton; the binding is added to
            // ViewBindings for disposal.
            this.BindCommand(ViewModel, x => x.SelectCommand, x => x.SelectButton).DisposeWith(ViewBindings);
        }
    }
}
