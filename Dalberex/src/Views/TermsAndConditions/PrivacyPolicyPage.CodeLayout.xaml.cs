/*
 * Builds the privacy policy page entirely in code as a scrolling column of four buttons, each of
 * whose commands binds by property name to the page's BindingContext, with names taken from
 * TermsAndConditionsPageViewModel.
 */
using Dalberex.ViewModels.TermsAndConditions;
using Xamarin.Forms;

namespace Dalberex.Views.TermsAndConditions
{
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            // The whole visual tree, including Content, is created here at construction.
            BuildLayout();
        }

        private void BuildLayout()
        {
            var backButton = new Button { Text = "Back" };
            // nameof keeps this binding path in step with the view model at compile time, but the
            // binding resolves only at runtime against whatever BindingContext holds.
            backButton.SetBinding(Button.CommandProperty, nameof(TermsAndConditionsPageViewModel.GoBack));

            var browseLinkButton = new Button { Text = "Open link" };
            browseLinkButton.SetBinding(Button.CommandProperty, nameof(TermsAndConditionsPageViewModel.BrowseLinkCommand));

            var insurancePolicyTermsButton = new Button { Text = "Insurance policy terms" };
            insurancePolicyTermsButton.SetBinding(Button.CommandProperty, nameof(TermsAndConditionsPageViewModel.NavigateToPageCommand));
            // Both navigation buttons share NavigateToPageCommand and differ only in this bound
            // parameter, which selects the target page.
            insurancePolicyTermsButton.SetBinding(Button.CommandParameterProperty, nameof(TermsAndConditionsPageViewModel.InsurancePolicyTermsPage));

            var termsAndConditionsButton = new Button { Text = "Terms and conditions" };
            termsAndConditionsButton.SetBinding(Button.CommandProperty, nameof(TermsAndConditionsPageViewModel.NavigateToPageCommand));
            termsAndConditionsButton.SetBinding(Button.CommandParameterProperty, nameof(TermsAndConditionsPageViewModel.TermsAndConditionsPage));

            // ScrollView lets the stacked buttons scroll when they exceed the screen height.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        browseLinkButton,
                        insurancePolicyTermsButton,
                        termsAndConditionsButton
                    }
                }
            };
        }
    }
}
