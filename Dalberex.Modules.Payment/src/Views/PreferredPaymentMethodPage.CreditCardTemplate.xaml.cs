/*
 * Builds, in code, the list item view for one credit card on the preferred-payment page and
 * exposes it as a static DataTemplate. Each item is a panel holding a two-row grid: a translated
 * caption on top, and below it a selection icon, the card name and a remove link. Most bindings
 * read the item's own binding context (IsSelected, Data.Name, Data). The remove command is found
 * on the page's view model through an ancestor search. Translate resolves resource keys for the
 * fixed texts.
 */
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.ViewModels;

namespace Dalberex.Modules.Payment.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class PreferredPaymentMethodPage : ReactiveContentPage<PreferredPaymentMethodPageViewModel>
    {

        /// <summary>
        /// The factory overload makes the template call CreateCreditCardItemView for every item it
        /// realizes, so items never share views, triggers or bindings.
        /// </summary>
        public static DataTemplate CreditCardItemTemplate { get; } = new DataTemplate(CreateCreditCardItemView);

        /// <summary>
        /// Bindings are declared here but stay unresolved until the list sets the item as the
        /// returned view's binding context.
        /// </summary>
        internal static View CreateCreditCardItemView()
        {
            // The card's 70 height equals the grid's 60 plus its 5 margin on each side.
            var card = new PancakeView
            {
                BackgroundColor = Color.FromHex("#F5F5F5"),
                HeightRequest = 70,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                Border = new Border { Thickness = 0 }
            };

            // Column 0 is a fixed 40 for the 30-wide icon, column 2 sizes to the remove text, and
            // column 1 takes the rest. The two star rows split the 60 height into 30 each.
            var grid = new Grid
            {
                HeightRequest = 60,
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("CardNumberKey"),
                TextColor = Color.FromHex("#757575"),
                FontFamily = "CircularStdBook",
                FontSize = 12
            };
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            // The caption covers columns 0 and 1 of the top row, so nothing sits above the remove
            // link.
            Grid.SetColumnSpan(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var selectionImage = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(selectionImage, 1);
            Grid.SetColumn(selectionImage, 0);

            // The two triggers choose the icon from IsSelected. When neither matches, for example
            // before a binding context is set, Source stays unset and the icon is blank.
            var selectedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = ImageSource.FromFile("selected_card_payment")
            });
            selectionImage.Triggers.Add(selectedTrigger);

            var unselectedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsSelected"),
                Value = "False"
            };
            unselectedTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = ImageSource.FromFile("unselected_card_payment")
            });
            selectionImage.Triggers.Add(unselectedTrigger);
            grid.Children.Add(selectionImage);

            var nameLabel = new Label
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontFamily = "CircularStdMedium",
                FontSize = 16
            };
            // The translated format string receives Data.Name as its argument, so the displayed
            // text comes from the resource rather than the raw name.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Data.Name", stringFormat: Translate("creditCardFormat")));
            Grid.SetRow(nameLabel, 1);
            Grid.SetColumn(nameLabel, 1);
            grid.Children.Add(nameLabel);

            var removeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline,
                FormattedText = new FormattedString
                {
                    Spans = { new Span { Text = Translate("remove") } }
                }
            };
            // FindAncestorBindingContext walks up the parent chain to the first BindingContext of
            // the view-model type. The command therefore comes from the page even though this
            // item's context is the card, and it resolves only once the item is inside that page.
            removeLabel.SetBinding(TouchEffect.CommandProperty, new Binding(
                "RemoveCreditCardCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PreferredPaymentMethodPageViewModel))));
            // Passes the card's lookup as the parameter, so the command gets the card's code to
            // remove.
            removeLabel.SetBinding(TouchEffect.CommandParameterProperty, new Binding("Data"));
            // Turns on the platform's native tap animation for the remove link.
            removeLabel.SetValue(TouchEffect.NativeAnimationProperty, true);
            Grid.SetRow(removeLabel, 1);
            Grid.SetColumn(removeLabel, 2);
            grid.Children.Add(removeLabel);

            card.Content = grid;
            return card;
        }

        /// <summary>
        /// Passes no service provider to ProvideValue, so the lookup relies only on the key and the
        /// extension's own state.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
