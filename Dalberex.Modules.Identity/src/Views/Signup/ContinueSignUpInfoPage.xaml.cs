/*
 * Forwards input on the sign-up details page to view model commands and reflects view model state
 * back into controls. The subscriptions end when ViewBindings is disposed.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using ReactiveUI;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.Views.Signup
{
    public sealed partial class ContinueSignUpInfoPage : ReactiveContentPage<ContinueSignUpInfoPageViewModel>
    {
        public ContinueSignUpInfoPage()
        {
            InitializeComponent();
            // Each validation command runs when its entry raises Unfocused, so a field is checked
            // as the user leaves it.
            this.BindCommand(ViewModel, vm => vm.ValidateFirstNameCommand, v => v.FirstNameEntry, nameof(Entry.Unfocused));
            this.BindCommand(ViewModel, vm => vm.ValidateLastNameCommand, v => v.LastNameEntry, nameof(Entry.Unfocused));
            this.BindCommand(ViewModel, vm => vm.ValidatePasswordCommand, v => v.PasswordEntry, nameof(Entry.Unfocused));
            this.BindCommand(ViewModel, vm => vm.ValidatePasswordRetypeCommand, v => v.PasswordRetypeEntry, nameof(Entry.Unfocused));
            // This is read once per page; the cast throws if the resource is not a double.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];

            // StartWith(false) sets the check's state before the view model emits, and
            // DistinctUntilChanged drops repeats such as a following false.
            this.WhenAnyValue(x => x.ViewModel.IsBusy)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(isBusy =>
                {
                    TermsCheck.ToggleVisibility(!isBusy, inactiveOpacity);
                })
                .DisposeWith(ViewBindings);
            
            this.WhenAnyValue(x => x.ViewModel.IsUserRoleChosen)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(isUserRoleChosen =>
                {
                    // A chosen role gets a fixed colour; otherwise the FrameTextGray resource is
                    // used.
                    UserRoleEntry.TextColor = isUserRoleChosen ? Color.FromHex("#0D0A19") : (Color) Application.Current.Resources["FrameTextGray"];
                })
                .DisposeWith(ViewBindings);
        }
    }
}
