/*
 * Builds the change-password page in code; each masked entry runs a view-model validation command
 * on losing focus, passing the field it checks.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Identity.ViewModels.Profile;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ChangePasswordPage : ReactiveContentPage<ChangePasswordPageViewModel>
    {
        private EntryExtension NewPasswordEntry;
        private EntryExtension NewPasswordRetypeEntry;

        /// <summary>
        /// The retype entry's return key and the button both run the change-password command.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(ChangePasswordPageViewModel.Title));
            this.SetBinding(IsBusyProperty, nameof(ChangePasswordPageViewModel.IsBusy));
            this.SetBinding(NavigationPage.HasBackButtonProperty, nameof(ChangePasswordPageViewModel.CanGoBack));

            var currentPasswordEntry = new EntryExtension { IsPassword = true };
            currentPasswordEntry.SetBinding(Entry.TextProperty, "CurrentPassword.Value");
            currentPasswordEntry.Behaviors.Add(CreateValidationBehavior(
                nameof(ChangePasswordPageViewModel.ValidateOldPasswordCommand),
                nameof(ChangePasswordPageViewModel.CurrentPassword)));

            var currentPasswordSection = new StackLayout();
            currentPasswordSection.SetBinding(IsVisibleProperty, nameof(ChangePasswordPageViewModel.IsCurrentPasswordVisible));
            currentPasswordSection.Children.Add(currentPasswordEntry);

            NewPasswordEntry = new EntryExtension { IsPassword = true };
            NewPasswordEntry.SetBinding(Entry.TextProperty, "NewPassword.Value");
            NewPasswordEntry.Behaviors.Add(CreateValidationBehavior(
                nameof(ChangePasswordPageViewModel.ValidatePasswordCommand),
                nameof(ChangePasswordPageViewModel.NewPassword)));

            NewPasswordRetypeEntry = new EntryExtension { IsPassword = true };
            NewPasswordRetypeEntry.SetBinding(Entry.TextProperty, "NewPasswordRetype.Value");
            NewPasswordRetypeEntry.SetBinding(Entry.ReturnCommandProperty, nameof(ChangePasswordPageViewModel.ChangePasswordCommand));
            NewPasswordRetypeEntry.Behaviors.Add(CreateValidationBehavior(
                nameof(ChangePasswordPageViewModel.ValidatePasswordRetypeCommand),
                nameof(ChangePasswordPageViewModel.NewPasswordRetype)));

            var changePasswordButton = new Button();
            changePasswordButton.SetBinding(Button.CommandProperty, nameof(ChangePasswordPageViewModel.ChangePasswordCommand));

            var layout = new StackLayout();
            layout.Children.Add(currentPasswordSection);
            layout.Children.Add(NewPasswordEntry);
            layout.Children.Add(NewPasswordRetypeEntry);
            layout.Children.Add(changePasswordButton);

            Content = new ScrollView { Content = layout };
        }

        private static EventToCommandBehavior CreateValidationBehavior(string commandPath, string parameterPath)
        {
            // Validation fires on focus loss, not on each keystroke.
            var behavior = new EventToCommandBehavior { EventName = nameof(Entry.Unfocused) };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            behavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, parameterPath);
            return behavior;
        }
    }
}
