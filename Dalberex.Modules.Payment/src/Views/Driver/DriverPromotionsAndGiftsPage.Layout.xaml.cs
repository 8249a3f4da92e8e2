/*
 * Builds the driver promotions-and-gifts page in code, stacking a row of two tab buttons above a
 * referral panel and a promo panel. Every control binds by property name to the page's
 * BindingContext, which should be a DriverPromotionsAndGiftsPageViewModel; nothing here sets that
 * context. Both tabs run ChangeViewModeCommand with a string parameter. The view model's
 * IsPromosSelected flag then decides which panel is visible and which tab is bold.
 */
using Dalberex.Modules.Payment.ViewModels.Driver;
using FFImageLoading.Forms;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using System.Reactive.Disposables;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Driver
{
    public sealed partial class DriverPromotionsAndGiftsPage : ContentPage
    {
        /// <summary>
        /// Delegates to BuildLayout, so any caller of InitializeComponent gets the code-built tree,
        /// and Content is replaced each time it runs.
        /// </summary>
        private void InitializeComponent() => BuildLayout();

        private void BuildLayout()
        {
            // The parameters are strings, so ChangeViewModeCommand receives "1" from Refer and "0"
            // from Promo; how these map onto IsPromosSelected is up to the view model.
            var referTabButton = new Button { Text = "Refer", CommandParameter = "1" };
            referTabButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.ChangeViewModeCommand));
            // The two tabs use opposite trigger values, false here and true for Promo, so for
            // either value of IsPromosSelected exactly one tab is bold.
            referTabButton.Triggers.Add(CreateSelectedTabTrigger(false));

            var promoTabButton = new Button { Text = "Promo", CommandParameter = "0" };
            promoTabButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.ChangeViewModeCommand));
            promoTabButton.Triggers.Add(CreateSelectedTabTrigger(true));

            var referView = new StackLayout();
            // The referral panel hides itself through a trigger rather than an inverted binding:
            // while IsPromosSelected is true, IsVisible is false, and once the condition ends it
            // reverts to its default of true.
            referView.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(DriverPromotionsAndGiftsPageViewModel.IsPromosSelected)),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            var referralCodeLabel = new Label();
            referralCodeLabel.SetBinding(Label.TextProperty, nameof(DriverPromotionsAndGiftsPageViewModel.ReferralCode));

            var copyReferralButton = new Button { Text = "Copy" };
            copyReferralButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.CopyReferralCommand));

            var redeemNewReferralButton = new Button { Text = "Redeem referral" };
            redeemNewReferralButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.RedeemNewReferralCommand));

            var pastInvitesButton = new Button { Text = "Past invites" };
            pastInvitesButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.NavigateToPastInvitesPageCommand));

            referView.Children.Add(referralCodeLabel);
            referView.Children.Add(copyReferralButton);
            referView.Children.Add(redeemNewReferralButton);
            referView.Children.Add(pastInvitesButton);

            var promoView = new StackLayout();
            // A direct binding, so the promo panel is shown exactly when the referral panel is
            // hidden.
            promoView.SetBinding(VisualElement.IsVisibleProperty, nameof(DriverPromotionsAndGiftsPageViewModel.IsPromosSelected));

            var promoCodeEntry = new Entry();
            // Entry.Text binds two-way by default, so typed text is written back to PromoCode.
            promoCodeEntry.SetBinding(Entry.TextProperty, nameof(DriverPromotionsAndGiftsPageViewModel.PromoCode));

            var redeemPromoCodeButton = new Button { Text = "Redeem" };
            redeemPromoCodeButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.RedeemPromoCodeCommand));

            var allPromoCodesButton = new Button { Text = "All promo codes" };
            allPromoCodesButton.SetBinding(Button.CommandProperty, nameof(DriverPromotionsAndGiftsPageViewModel.NavigateToAllPromoCodesPageCommand));

            promoView.Children.Add(promoCodeEntry);
            promoView.Children.Add(redeemPromoCodeButton);
            promoView.Children.Add(allPromoCodesButton);

            var tabs = new StackLayout { Orientation = StackOrientation.Horizontal };
            tabs.Children.Add(referTabButton);
            tabs.Children.Add(promoTabButton);

            // Child order sets the vertical order, with the tabs on top and then both panels; the
            // hidden panel takes no space.
            var root = new StackLayout();
            root.Children.Add(tabs);
            root.Children.Add(referView);
            root.Children.Add(promoView);

            Content = root;
        }

        /// <summary>
        /// Returns a trigger that bolds a tab button while IsPromosSelected equals the given value;
        /// when they stop matching, the button's earlier FontAttributes return.
        /// </summary>
        private static DataTrigger CreateSelectedTabTrigger(bool isPromosSelected)
        {
            return new DataTrigger(typeof(Button))
            {
                Binding = new Binding(nameof(DriverPromotionsAndGiftsPageViewModel.IsPromosSelected)),
                Value = isPromosSelected,
                Setters = { new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold } }
            };
        }
    }
}
