namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using System.CodeDom.Compiler;

    using Core.FE.XAM.Converters;

    using Dalberex.Common.Controls;
    using Dalberex.Modules.Vehicle.Resources;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public sealed partial class InsurancePackageChoicePage : ContentPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent()
        {
            string Translate(string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
            Color StaticColor(string key) => (Color)global::Xamarin.Forms.Application.Current.Resources[key];

            var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            if (this.StyleId == null)
                this.StyleId = "ThisPage";

            var packagesStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 0};
            nameScope.RegisterName("PackagesStack", packagesStack);
            if (packagesStack.StyleId == null)
                packagesStack.StyleId = "PackagesStack";

            ThisPage = this;
            PackagesStack = packagesStack;

            this.Resources = new global::Xamarin.Forms.ResourceDictionary {
                { "InverseBoolConverter", new global::Core.FE.XAM.Converters.InverseBoolConverter() },
            };
            this.BackgroundColor = StaticColor("MainBackgroundColor");

            var contentPage = new global::Dalberex.Common.Controls.CustomContentPage();
            var rootStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 0};
            var header = new global::Dalberex.Common.Controls.CustomContentHeader {HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, HeaderTitle = Translate("insurancePackage"), LeftImage = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-R", Glyph = "←", Size = 16, Color = StaticColor("PrimaryColor")}, HeaderTitleFontSize = 16, HeaderTitleAlignment = global::Xamarin.Forms.LayoutOptions.Center, HasRightImage = false, HasSubTitle = false, HasBesideImage = false, HasLeftImage = true, HasBottomShadow = true};
            header.SetBinding(global::Dalberex.Common.Controls.CustomContentHeader.LeftCommandProperty, new global::Xamarin.Forms.Binding("GoBackCommand"));
            rootStack.Children.Add(header);
            var bodyGrid = new global::Xamarin.Forms.Grid {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, Padding = new global::Xamarin.Forms.Thickness(12, 21, 12, 15), RowSpacing = 0, ColumnSpacing = 0};
            bodyGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition{Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")});
            bodyGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition{Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("Auto")});
            bodyGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition{Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("*")});
            var scrollView = new global::Xamarin.Forms.ScrollView() { Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, Padding = new global::Xamarin.Forms.Thickness(0), HorizontalScrollBarVisibility = global::Xamarin.Forms.ScrollBarVisibility.Never, VerticalScrollBarVisibility = global::Xamarin.Forms.ScrollBarVisibility.Never};
            global::Xamarin.Forms.Grid.SetRow(scrollView, 0);
            global::Xamarin.Forms.Grid.SetRowSpan(scrollView, 2);
            global::Xamarin.Forms.Grid.SetColumn(scrollView, 0);
            var scrollStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 0};
            var pickLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 11), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = 0, HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, Text = Translate("pickAnInsurancePackage"), TextColor = StaticColor("AppDarkGray"), FontFamily = "CircularStdBold", FontAttributes = global::Xamarin.Forms.FontAttributes.Bold, FontSize = 14, LineHeight = 1.35714285714, CharacterSpacing = 0.14};
            scrollStack.Children.Add(pickLabel);
            var substandardCard = new global::Xamarin.Forms.PancakeView.PancakeView {BackgroundColor = Color.White, Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 22), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = 0, CornerRadius = (global::Xamarin.Forms.CornerRadius)new global::Xamarin.Forms.CornerRadiusTypeConverter().ConvertFromInvariantString("5"), Border = new global::Xamarin.Forms.PancakeView.Border { Thickness = 1, Color = new Color(0.7647058963775635, 0.7647058963775635, 0.7647058963775635, 1.0) }, Shadow = new global::Xamarin.Forms.PancakeView.DropShadow { Opacity = 0.1f, BlurRadius = 5, Offset = (global::Xamarin.Forms.Point)new global::Xamarin.Forms.PointTypeConverter().ConvertFromInvariantString("0,3"), Color = Color.Black}};
            substandardCard.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsSubstandard"));
            var substandardGrid = new global::Xamarin.Forms.Grid {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(16, 12, 16, 26), RowDefinitions = (global::Xamarin.Forms.RowDefinitionCollection)new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,Auto,Auto,Auto"), RowSpacing = 10, ColumnSpacing = 0};
            var titleStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 15), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = 0, Orientation = global::Xamarin.Forms.StackOrientation.Horizontal, Spacing = 10};
            global::Xamarin.Forms.Grid.SetRow(titleStack, 0);
            global::Xamarin.Forms.Grid.SetColumn(titleStack, 0);
            var titleIcon = new global::Xamarin.Forms.Image {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Aspect = Aspect.AspectFit, Source = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-R", Glyph = "●", Size = 28, Color = new Color(0.7647058963775635, 0.7647058963775635, 0.7647058963775635, 1.0)}};
            titleStack.Children.Add(titleIcon);
            var titleLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = 0, HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, Text = Translate("standardInsurance"), TextColor = new Color(0.7647058963775635, 0.7647058963775635, 0.7647058963775635, 1.0), FontFamily = "CircularStdBold", FontAttributes = global::Xamarin.Forms.FontAttributes.Bold, FontSize = 17, LineHeight = 1.29411764706, CharacterSpacing = 0.17};
            titleStack.Children.Add(titleLabel);
            substandardGrid.Children.Add(titleStack);
            var descriptionLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 15), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = 0, HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, Text = Translate("RentOnDalberexWithPeace"), TextColor = new Color(0.364705890417099, 0.364705890417099, 0.364705890417099, 1.0), FontFamily = "CircularStdBook", FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36};
            global::Xamarin.Forms.Grid.SetRow(descriptionLabel, 1);
            global::Xamarin.Forms.Grid.SetColumn(descriptionLabel, 0);
            substandardGrid.Children.Add(descriptionLabel);
            var noticeCard = new global::Xamarin.Forms.PancakeView.PancakeView {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(12, 9, 7, 9), CornerRadius = (global::Xamarin.Forms.CornerRadius)new global::Xamarin.Forms.CornerRadiusTypeConverter().ConvertFromInvariantString("5"), Border = new global::Xamarin.Forms.PancakeView.Border{Thickness = 1, Color = StaticColor("PrimaryColor")}};
            global::Xamarin.Forms.Grid.SetRow(noticeCard, 2);
            global::Xamarin.Forms.Grid.SetColumn(noticeCard, 0);
            var noticeStack = new global::Xamarin.Forms.StackLayout {HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = 0, Spacing = 6, Orientation = global::Xamarin.Forms.StackOrientation.Horizontal};
            var noticeIcon = new global::Xamarin.Forms.Image {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Aspect = Aspect.AspectFit, Source = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-R", Glyph = "\uf06a", Size = 12, Color = StaticColor("PrimaryColor")}};
            noticeStack.Children.Add(noticeIcon);
            var noticeLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = 0, HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, Text = Translate("DueToTheCarsLow"), TextColor = StaticColor("PrimaryColor"), FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36};
            noticeStack.Children.Add(noticeLabel);
            noticeCard.Content = noticeStack;
            substandardGrid.Children.Add(noticeCard);
            var spacer = new global::Xamarin.Forms.BoxView {BackgroundColor = Color.Transparent, HeightRequest = 50};
            global::Xamarin.Forms.Grid.SetRow(spacer, 3);
            global::Xamarin.Forms.Grid.SetColumn(spacer, 0);
            substandardGrid.Children.Add(spacer);
            substandardCard.Content = substandardGrid;
            scrollStack.Children.Add(substandardCard);
            packagesStack.SetBinding(global::Xamarin.Forms.BindableLayout.ItemsSourceProperty, new global::Xamarin.Forms.Binding("InsurancePackageChoices"));
            var itemTemplate = new global::Xamarin.Forms.DataTemplate(() =>
            {
                var itemStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 0};
                var itemTap = new global::Xamarin.Forms.TapGestureRecognizer {NumberOfTapsRequired = 1};
                itemTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("BindingContext.InsurancePackageSelectedCommand", source: packagesStack));
                itemTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                itemStack.GestureRecognizers.Add(itemTap);
                var itemTitleStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 6, Orientation = global::Xamarin.Forms.StackOrientation.Horizontal};
                var itemTitleIcon = new global::Xamarin.Forms.Image {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Aspect = Aspect.AspectFit, Source = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-R", Glyph = ("●"), Size = 12, Color = StaticColor("PrimaryColor")}};
                itemTitleIcon.Triggers.Add(new global::Xamarin.Forms.DataTrigger(typeof(global::Xamarin.Forms.Image)) {Binding = new global::Xamarin.Forms.Binding("IsSelected"), Value = true, Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.Image.SourceProperty, Value = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-S", Glyph = "\uf058", Size = 12, Color = StaticColor("PrimaryColor")}}}});
                itemTitleStack.Children.Add(itemTitleIcon);
                var itemTitleLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, TextColor = StaticColor("PrimaryColor"), FontFamily = "CircularStdBold", FontAttributes = global::Xamarin.Forms.FontAttributes.Bold, FontSize = 17, LineHeight = 1.29411764706, CharacterSpacing = 0.17};
                itemTitleLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Data.Name"));
                itemTitleStack.Children.Add(itemTitleLabel);
                itemStack.Children.Add(itemTitleStack);
                var itemDescriptionLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 15), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Start, VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center, TextColor = new Color(0.364705890417099, 0.364705890417099, 0.364705890417099, 1.0), FontFamily = "CircularStdBook", FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36};
                itemDescriptionLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Data.TagLine"));
                itemStack.Children.Add(itemDescriptionLabel);
                var itemRatesGrid = new global::Xamarin.Forms.Grid {Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 15), RowSpacing = 0, ColumnSpacing = 0, ColumnDefinitions = (global::Xamarin.Forms.ColumnDefinitionCollection)new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("33*,66*")};
                itemRatesGrid.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("BindingContext.HasMarketPrice", source: packagesStack));
                foreach (var (row, titleKey, ratePath) in new[] { (0, "dailyEarning", "Data.DailyRate"), (1, "weeklyEarning", "Data.WeeklyRate"), (2, "monthlyEarning", "Data.MonthlyRate") })
                {
                    itemRatesGrid.Children.Add(new global::Xamarin.Forms.Label {Text = Translate(titleKey), TextColor = Color.Black, FontFamily = "CircularStdBook", FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36}, 0, row);
                    var rateLabel = new global::Xamarin.Forms.Label {TextColor = Color.Black, FontFamily = "CircularStdMedium", FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36};
                    rateLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding(ratePath, stringFormat: Translate("egpFilter")));
                    itemRatesGrid.Children.Add(rateLabel, 1, row);
                }
                itemStack.Children.Add(itemRatesGrid);
                var itemShareCard = new global::Xamarin.Forms.PancakeView.PancakeView {HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start, Padding = new global::Xamarin.Forms.Thickness(12, 9, 7, 9), CornerRadius = (global::Xamarin.Forms.CornerRadius)new global::Xamarin.Forms.CornerRadiusTypeConverter().ConvertFromInvariantString("5"), Border = new global::Xamarin.Forms.PancakeView.Border{Thickness = 1, Color = StaticColor("PrimaryColor")}};
                itemShareCard.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("BindingContext.CarNotListed", converter: new InverseBoolConverter(), source: packagesStack));
                var itemShareStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 6, Orientation = global::Xamarin.Forms.StackOrientation.Horizontal};
                itemShareStack.Children.Add(new global::Xamarin.Forms.Image {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Aspect = Aspect.AspectFit, Source = new global::Xamarin.Forms.FontImageSource {FontFamily = "FA-R", Glyph = "\uf51e", Size = 12, Color = StaticColor("PrimaryColor")}});
                var itemShareLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), TextColor = Color.Black, FontFamily = "CircularStdBook", FontSize = 12, LineHeight = 1.5, CharacterSpacing = 0.36};
                itemShareLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Data.PercentageOfRentalRevenue", stringFormat: Translate("earnPercentOfRental")));
                itemShareStack.Children.Add(itemShareLabel);
                itemShareCard.Content = itemShareStack;
                itemStack.Children.Add(itemShareCard);
                var itemHelpStack = new global::Xamarin.Forms.StackLayout {Margin = new global::Xamarin.Forms.Thickness(0, 15, 0, 0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), Spacing = 7, Orientation = global::Xamarin.Forms.StackOrientation.Horizontal};
                itemHelpStack.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("Data.HasHelpLine"));
                var itemHelpImage = new global::Xamarin.Forms.Image {HeightRequest = 18, Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Aspect = Aspect.AspectFit};
                itemHelpImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, new global::Xamarin.Forms.Binding("Data.ImageName"));
                itemHelpStack.Children.Add(itemHelpImage);
                itemHelpStack.Children.Add(new global::Xamarin.Forms.BoxView {WidthRequest = 1, Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill, BackgroundColor = Color.FromHex("#b9b9b9")});
                var itemHelpLabel = new global::Xamarin.Forms.Label {Margin = new global::Xamarin.Forms.Thickness(0), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center, Padding = new global::Xamarin.Forms.Thickness(0), TextColor = Color.FromHex("#793892"), TextDecorations = global::Xamarin.Forms.TextDecorations.Underline, FontFamily = "CircularStdBook", FontSize = 12, LineHeight = 1.17, CharacterSpacing = 0.36};
                itemHelpLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Data.HelpText"));
                var itemHelpTap = new global::Xamarin.Forms.TapGestureRecognizer {NumberOfTapsRequired = 1};
                itemHelpTap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("Data.LinkCommand"));
                itemHelpLabel.GestureRecognizers.Add(itemHelpTap);
                itemHelpStack.Children.Add(itemHelpLabel);
                itemStack.Children.Add(itemHelpStack);
                return itemStack;
            });
            packagesStack.SetValue(global::Xamarin.Forms.BindableLayout.ItemTemplateProperty, itemTemplate);
            scrollStack.Children.Add(packagesStack);
            scrollView.Content = scrollStack;
            bodyGrid.Children.Add(scrollView);
            var continueButton = new global::Xamarin.Forms.Button {BackgroundColor = StaticColor("PrimaryColor"), Margin = new global::Xamarin.Forms.Thickness(0, 10), HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.End, Padding = new global::Xamarin.Forms.Thickness(0), Text = Translate("Continue"), TextColor = StaticColor("WhiteColor"), FontFamily = "CircularStdBold", FontSize = 14, CornerRadius = 5};
            global::Xamarin.Forms.Grid.SetRow(continueButton, 1);
            global::Xamarin.Forms.Grid.SetColumn(continueButton, 0);
            continueButton.SetBinding(global::Xamarin.Forms.Button.CommandProperty, new global::Xamarin.Forms.Binding("NextStepCommand"));
            bodyGrid.Children.Add(continueButton);
            rootStack.Children.Add(bodyGrid);
            contentPage.ContentView = rootStack;
            this.SetValue(global::Xamarin.Forms.ContentPage.ContentProperty, contentPage);
        }
    }
}
