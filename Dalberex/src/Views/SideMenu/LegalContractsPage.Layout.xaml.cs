/*
 * Builds the legal contracts page in code: a header whose left image runs GoBackCommand, then a
 * white scrolling column of translated titles, paragraphs, an insurance comparison grid, tappable
 * document rows and usage instructions. Owner and driver variants come in pairs bound to
 * IsCarOwner, one directly and one through the inverse converter, so each pair shows one side. All
 * bindings resolve against the page's binding context.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Controls;
using Dalberex.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class LegalContractsPage : ContentPage
    {
        /// <summary>
        /// Paragraph labels take the style object directly, so the resource dictionary entry is not
        /// needed for them to be styled.
        /// </summary>
        private void InitializeComponent()
        {
            var paragraphLabel = new Style(typeof(Label));
            paragraphLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            paragraphLabel.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 1.2 });
            paragraphLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            var inverseBool = new InverseBoolConverter();

            var resources = new ResourceDictionary();
            resources.Add("ParagraphLabel", paragraphLabel);
            resources.Add("InverseBool", inverseBool);
            Resources = resources;

            var header = new CustomContentHeader();
            header.SetValue(CustomContentHeader.HasLeftImageProperty, true);
            header.SetValue(CustomContentHeader.LeftImageProperty, ImageSource.FromFile("arrow_left_red.png"));
            header.SetBinding(CustomContentHeader.LeftCommandProperty, "GoBackCommand");
            header.HeaderTitle = Translate("legalContracts");

            var content = new StackLayout
            {
                Spacing = 20,
                Margin = new Thickness(20),
                BackgroundColor = Color.White
            };

            content.Children.Add(CreateTitleLabel("theRentalAgreement"));

            content.Children.Add(CreateParagraphLabel(paragraphLabel, 12, "text1OwnerLegal"));

            var ownerText2 = CreateParagraphLabel(paragraphLabel, 12, "text2OwnerLegal");
            ownerText2.TextColor = Color.Red;
            content.Children.Add(ownerText2);

            var varyOwner = CreateParagraphLabel(paragraphLabel, 12, "theRentalAgreementWillVaryOwner");
            varyOwner.SetBinding(VisualElement.IsVisibleProperty, "IsCarOwner");
            content.Children.Add(varyOwner);

            var varyDriver = CreateParagraphLabel(paragraphLabel, 12, "theRentalAgreementWillVaryDriver");
            varyDriver.TextColor = Color.Black;
            varyDriver.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCarOwner", converter: inverseBool));
            content.Children.Add(varyDriver);

            var insuranceGrid = new Grid
            {
                HeightRequest = 140,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            insuranceGrid.Children.Add(CreateInsuranceBox(0, "standardInsurance", "elmeliaInsurance"));
            insuranceGrid.Children.Add(CreateInsuranceBox(2, "userInsurance", "personalInsurance"));
            content.Children.Add(insuranceGrid);

            var ownerMustMakeSure = CreateParagraphLabel(paragraphLabel, 12, "carOwnerMustMakeSure");
            ownerMustMakeSure.SetBinding(VisualElement.IsVisibleProperty, "IsCarOwner");
            content.Children.Add(ownerMustMakeSure);

            var driverMustMakeSure = CreateParagraphLabel(paragraphLabel, 12, "driverMustMakeSure");
            driverMustMakeSure.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCarOwner", converter: inverseBool));
            content.Children.Add(driverMustMakeSure);

            var clickBelow = CreateParagraphLabel(paragraphLabel, 13, "clickOnTheBelow");
            clickBelow.TextColor = Color.Red;
            content.Children.Add(clickBelow);

            var documents = new StackLayout { Spacing = 0 };
            documents.Children.Add(CreateDocumentRow("OpenStandardRentalAgreementCommand", "elmeliaRentalAgreement", "RentalAgreementStandardClicked"));
            documents.Children.Add(CreateDocumentRow("OpenRentalAgreementCommand", "personalRentalAgreement", "RentalAgreementClicked"));
            documents.Children.Add(CreateDocumentRow("OpenDepositOfTrustCommand", "depositOfTrust", "DepositOfTrustClicked"));
            content.Children.Add(documents);

            var instructionTitle = CreateTitleLabel("instructionOfUse");
            instructionTitle.HorizontalOptions = LayoutOptions.StartAndExpand;
            content.Children.Add(instructionTitle);

            var ownerInstructions = new CarOwnerInstructionsOfUseContentView();
            ownerInstructions.SetBinding(VisualElement.IsVisibleProperty, "IsCarOwner");
            content.Children.Add(ownerInstructions);

            var driverInstructions = new DriverInstructionsOfUseContentView();
            driverInstructions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCarOwner", converter: inverseBool));
            content.Children.Add(driverInstructions);

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                Content = content
            };

            var root = new StackLayout { Spacing = 0 };
            root.Children.Add(header);
            root.Children.Add(scrollView);

            Content = new CustomContentPage { ContentView = root };
        }

        private static string Translate(string key)
        {
            // Runs the translation markup extension by hand with no service provider and casts its
            // result to a string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Label CreateTitleLabel(string textKey)
        {
            return new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = 18,
                Text = Translate(textKey)
            };
        }

        /// <summary>
        /// A locally set FontSize overrides the style's 12, so passing 13 enlarges only that label.
        /// </summary>
        private static Label CreateParagraphLabel(Style style, double fontSize, string textKey)
        {
            return new Label
            {
                Style = style,
                FontSize = fontSize,
                Text = Translate(textKey)
            };
        }

        private static StackLayout CreateInsuranceBox(int column, string imageSource, string textKey)
        {
            var box = new StackLayout
            {
                BackgroundColor = Color.FromRgb(235, 235, 235),
                Padding = new Thickness(10)
            };
            // Boxes are placed in columns 0 and 2, leaving column 1 as the fixed 10-unit gap
            // between the two star columns.
            Grid.SetColumn(box, column);

            box.Children.Add(new Image
            {
                Source = imageSource,
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            box.Children.Add(new Label
            {
                Text = Translate(textKey),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 9,
                TextColor = Color.Black
            });
            return box;
        }

        private static StackLayout CreateDocumentRow(string commandPath, string textKey, string clickedPath)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40
            };

            var tap = new TapGestureRecognizer();
            // The tap runs whichever command the view model exposes at commandPath.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            row.GestureRecognizers.Add(tap);

            row.Children.Add(new Image
            {
                Source = "pdf_icon",
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Center
            });

            var label = new Label
            {
                Text = Translate(textKey),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // The label turns red when the bound clicked flag matches "true" and black when it
            // matches "false".
            label.Triggers.Add(CreateColorTrigger(clickedPath, "true", Color.Red));
            label.Triggers.Add(CreateColorTrigger(clickedPath, "false", Color.Black));
            row.Children.Add(label);

            return row;
        }

        private static DataTrigger CreateColorTrigger(string path, string value, Color color)
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(path),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = color });
            return trigger;
        }
    }
}
