/*
 * Builds the page in code from a back button and two tappable labels, with commands bound by name
 * to the page's BindingContext.
 */
using Dalberex.ViewModels.TermsAndConditions;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;


namespace Dalberex.Views.TermsAndConditions
{
    public partial class DryversSupplementalPage : ContentPage
    {
        /// <summary>
        /// The privacy label's tap passes the bound PrivacyPolicyPage value as the parameter of
        /// NavigateToPageCommand.
        /// </summary>
        private void InitializeComponent()
        {
            var backButton = new Button();
            backButton.SetBinding(Button.CommandProperty, nameof(TermsAndConditionsPageViewModel.GoBack));

            var linkLabel = new Label();
            var linkTap = new TapGestureRecognizer();
            linkTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TermsAndConditionsPageViewModel.BrowseLinkCommand));
            linkLabel.GestureRecognizers.Add(linkTap);

            var privacyLabel = new Label();
            var privacyTap = new TapGestureRecognizer();
            privacyTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TermsAndConditionsPageViewModel.NavigateToPageCommand));
            privacyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(TermsAndConditionsPageViewModel.PrivacyPolicyPage));
            privacyLabel.GestureRecognizers.Add(privacyTap);

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        linkLabel,
                        privacyLabel
                    }
                }
            };
        }
    }
}
