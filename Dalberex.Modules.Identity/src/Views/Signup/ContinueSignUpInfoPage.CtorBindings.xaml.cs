/*
 * Sets up the sign-up details page by connecting its named controls to the view model in the
 * constructor. Text entries are bound both ways, and each validation command is tied to an entry
 * so it runs when that entry loses focus. The terms checkbox is created in code and bound through
 * a plain Xamarin.Forms binding rather than a ReactiveUI one.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using Dalberex.Modules.Views.Bindings;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
    /// <summary>
    /// The Sign Up page that collects the user's details.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ContinueSignUpInfoPage : ReactiveContentPage<ContinueSignUpInfoPageViewModel>
    {        
        /// <summary>
        /// Initializes a new instance of the <see cref="ContinueSignUpInfoPage"/> class.
        /// </summary>
        public ContinueSignUpInfoPage()
        {
            // Must run before any binding below, since it creates the named controls those
            // bindings refer to.
            InitializeComponent();
                        
            // Busy state
            this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.IsBusy);

            #region USER FIRST AND LAST NAME (OPTIONAL)

            // First Name
            FirstNameEntry.Bind(ViewModel, vm => vm.FirstName);
            // nameof yields the event name "Unfocused", which BindCommand uses as the trigger, so
            // the command runs when the entry loses focus.
            this.BindCommand(ViewModel, vm => vm.ValidateFirstNameCommand, v => v.FirstNameEntry, nameof(EntryExtension.Unfocused));

            // Last Name
            LastNameEntry.Bind(ViewModel, vm => vm.LastName);
            this.BindCommand(ViewModel, vm => vm.ValidateLastNameCommand, v => v.LastNameEntry, nameof(EntryExtension.Unfocused));

            #endregion
            
            #region USER ROLE

            // One-way, so the control shows the view model's role text but changes in the control
            // are not written back.
            this.OneWayBind(ViewModel, vm => vm.UserRoleText, v => v.UserRoleEntry.Text);

            #endregion
            
            #region USER PASSWORD

            PasswordEntry.Bind(ViewModel, vm => vm.Password);
            // Two-way, so the view model can switch masking of the typed password on or off.
            this.Bind(ViewModel, vm => vm.IsPasswordHidden, v => v.PasswordEntry.IsPassword);
            this.BindCommand(ViewModel, vm => vm.ValidatePasswordCommand, v => v.PasswordEntry, nameof(EntryExtension.Unfocused));

            #endregion

            #region USER PASSWORD RETYPE

            PasswordRetypeEntry.Bind(ViewModel, vm => vm.PasswordRetype);
            this.Bind(ViewModel, vm => vm.IsPasswordRetypeHidden, v => v.PasswordRetypeEntry.IsPassword);
            this.BindCommand(ViewModel, vm => vm.ValidatePasswordRetypeCommand, v => v.PasswordRetypeEntry, nameof(EntryExtension.Unfocused));

            #endregion
            
            #region Referral Code

            // Only visibility follows the view model here; the code text itself is bound two-way
            // on the next line.
            this.OneWayBind(ViewModel, vm => vm.HasReferralCode, v => v.ReferralCodeEntry.IsVisible);
            this.Bind(ViewModel, vm => vm.ReferralCode, v => v.ReferralCodeEntry.Text);
            var cb = new CheckBox
            {
                BackgroundColor = Color.White,
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // The path is just the string "AcceptedTerms", resolved against whatever
            // BindingContext the checkbox inherits once added to TermsCheck.
            cb.SetBinding(CheckBox.IsCheckedProperty, nameof(ViewModel.AcceptedTerms));
            TermsCheck.Children.Add(cb);
            
            #endregion
        }
    }
}
