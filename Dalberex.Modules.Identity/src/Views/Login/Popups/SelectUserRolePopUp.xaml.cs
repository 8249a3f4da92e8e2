/*
 * Code-behind for a popup that wires its view model's SelectCommand to SelectButton, so tapping
 * the button runs the command.
 */
using Dalberex.Modules.Identity.ViewModels.Login;
using ReactiveUI;
using ReactiveUI.XamForms;
using System.Reactive.Disposables;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Login.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SelectUserRolePopUp : SelectUserRolePopUpBase
    {
        public SelectUserRolePopUp()
        {
            // Must run before binding, since SelectButton is created here.
            InitializeComponent();

            this.BindCommand(ViewModel, x => x.SelectCommand, x => x.SelectButton).DisposeWith(ViewBindings);
        }
    }
}
