/*
 * Builds the location page entirely in code: a map with a fixed centre pin behind a header row and
 * a bottom sheet holding address search, city and area pickers, a suggestions list and a save
 * button, all bound by name to the page's binding context.
 */
using Core.FE.XAM.Extensions.Markup;
using Dalberex.Common.Controls;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.Behaviors;
using Dalberex.Modules.Vehicle.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    using TranslateExtension = Dalberex.Modules.Vehicle.Resources.TranslateExtension;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseCarLocation : ContentPage
    {
        public ChooseCarLocation()
        {
            // Must run first: MainGrid, MapControl and the registered names stay unset until it
            // returns.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code, registering named elements in the page's existing name
        /// scope, or a new one, so name lookups resolve.
        /// </summary>
        private void InitializeComponent()
        {
            var mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            var mapControl = new ExtMap();
            var contentPage = new CustomContentPage();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            nameScope.RegisterName("MainGrid", mainGrid);
            nameScope.RegisterName("MapControl", mapControl);
            ThisPage = this;
            MainGrid = mainGrid;
            MapControl = mapControl;

            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Map with the fixed pin in its centre
            var mapGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(mapGrid, 3);
            Grid.SetColumnSpan(mapGrid, 2);

            mapControl.Margin = new Thickness(0);
            mapControl.HorizontalOptions = LayoutOptions.FillAndExpand;
            mapControl.VerticalOptions = LayoutOptions.FillAndExpand;
            mapControl.MapType = MapType.Street;
            mapControl.SetBinding(ExtMap.MapSpanProperty, "SpecialMapSpan");
            mapControl.HasScrollEnabled = true;
            mapControl.HasZoomEnabled = true;
            mapControl.Behaviors.Add(new UpdateRegionBehavior
            {
                Region = (MapSpan)Application.Current.Resources["DefaultLocation"]
            });
            mapGrid.Children.Add(mapControl);

            var pinImage = new Image
            {
                Margin = new Thickness(0, 0, 0, 30),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "pin.png"
            };
            mapGrid.Children.Add(pinImage);
            mainGrid.Children.Add(mapGrid);

            // Back button
            var backImage = new Image
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(backImage, 0);
            Grid.SetColumn(backImage, 0);
            var backGlyph = new TranslateInputExtension();
            backGlyph.SetValue(TranslateInputExtension.LtrObjectProperty, "←");
            backGlyph.SetValue(TranslateInputExtension.RtlObjectProperty, "→");
            backImage.Source = new FontImageSource
            {
                FontFamily = "FA-R",
                Glyph = (string)backGlyph.ProvideValue(null),
                Size = (double)Application.Current.Resources["BackImageSize"],
                Color = (Color)Application.Current.Resources["PrimaryColor"]
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBack");
            backImage.GestureRecognizers.Add(backTap);
            mainGrid.Children.Add(backImage);

            // Header
            var headerLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = (string)new TranslateExtension { Text = "chooseCarLocationText" }.ProvideValue(null),
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontSize = 16
            };
            Grid.SetRow(headerLabel, 0);
            Grid.SetColumnSpan(headerLabel, 2);
            mainGrid.Children.Add(headerLabel);

            // Bottom sheet
            var bottomFrame = new Frame
            {
                BackgroundColor = Color.White,
                HeightRequest = 370,
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0),
                BorderColor = Color.White,
                HasShadow = false,
                CornerRadius = 15
            };
            Grid.SetRow(bottomFrame, 2);
            Grid.SetColumnSpan(bottomFrame, 2);

            var formGrid = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(10),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = 70 });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Address search
            var searchStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2
            };
            Grid.SetRow(searchStack, 0);
            Grid.SetColumnSpan(searchStack, 2);

            var searchFrame = new Frame
            {
                BackgroundColor = Color.FromRgb(245, 245, 245),
                HeightRequest = 50,
                Margin = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                BorderColor = Color.FromRgb(245, 245, 245),
                HasShadow = false
            };

            var searchRow = new StackLayout
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var currentLocationImage = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "selected_red_location",
                Aspect = Aspect.AspectFit
            };
            var currentLocationTap = new TapGestureRecognizer();
            currentLocationTap.SetBinding(TapGestureRecognizer.CommandProperty, "UseCurrentLocationCommand");
            currentLocationImage.GestureRecognizers.Add(currentLocationTap);
            searchRow.Children.Add(currentLocationImage);

            var searchEntry = new EntryExtension();
            searchEntry.SetBinding(IsEnabledProperty, "IsSearchLocationSelected");
            searchEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchEntry.VerticalOptions = LayoutOptions.CenterAndExpand;
            searchEntry.SetBinding(Entry.TextProperty, "SearchLocation");
            searchEntry.TextColor = Color.FromRgb(106, 106, 106);
            searchEntry.FontSize = 12;
            searchEntry.SetValue(EntryExtension.RemoveBorderProperty, true);
            searchEntry.SetBinding(Entry.PlaceholderProperty, "Title");
            searchRow.Children.Add(searchEntry);

            var clearImage = new Image
            {
                WidthRequest = 15,
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "gray_close_icon",
                Aspect = Aspect.AspectFit
            };
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "XCommand");
            clearImage.GestureRecognizers.Add(clearTap);
            searchRow.Children.Add(clearImage);

            searchFrame.Content = searchRow;
            searchStack.Children.Add(searchFrame);

            var addressValidation = new CustomValidation();
            addressValidation.SetBinding(CustomValidation.ValidationCommandProperty, "ValidateAddressCommand");
            addressValidation.SetBinding(CustomValidation.ValidatableObjectProperty, "Address");
            searchStack.Children.Add(addressValidation);
            formGrid.Children.Add(searchStack);

            // City and area
            var cityAndAreaLabel = new Label
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = (string)new TranslateExtension { Text = "selectCityAndArea" }.ProvideValue(null),
                TextColor = Color.FromRgb(106, 106, 106),
                FontFamily = "CircularStdBold",
                FontSize = 12
            };
            Grid.SetRow(cityAndAreaLabel, 1);
            Grid.SetColumnSpan(cityAndAreaLabel, 2);
            formGrid.Children.Add(cityAndAreaLabel);

            var cityStack = new StackLayout
            {
                HeightRequest = 50,
                Margin = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(cityStack, 2);
            Grid.SetColumn(cityStack, 0);

            var cityPicker = new CustomFramePicker { HeightRequest = 50 };
            cityPicker.SetBinding(CustomFramePicker.ItemsSourceProperty, "CityAreas");
            cityPicker.SetValue(CustomFramePicker.UnderLineColorProperty, Color.Transparent);
            cityPicker.SetValue(CustomFramePicker.HasTitleImageProperty, false);
            cityPicker.SetValue(CustomFramePicker.HasDownImageProperty, true);
            cityPicker.PlaceholderStyle = (Style)Application.Current.Resources["CenteralizedBlackLabel"];
            cityPicker.TitleStyle = (Style)Application.Current.Resources["CenteralizedBlackLabel"];
            cityPicker.Placeholder = (string)new TranslateExtension { Text = "cityHeader" }.ProvideValue(null);
            cityPicker.SetValue(CustomFramePicker.ArrowColorProperty, Color.Black);
            cityPicker.SetBinding(CustomFramePicker.SelectedIndexChangedProperty, "SelectedCityCommand");
            cityPicker.SetBinding(CustomFramePicker.SelectedItemProperty, "SelectedCityArea", BindingMode.TwoWay);
            cityStack.Children.Add(cityPicker);

            var cityValidation = new CustomValidation();
            cityValidation.SetBinding(CustomValidation.ValidationCommandProperty, "ValidateCityCommand");
            cityValidation.SetBinding(CustomValidation.ValidatableObjectProperty, "SelectedCityValue", BindingMode.TwoWay);
            cityStack.Children.Add(cityValidation);
            formGrid.Children.Add(cityStack);

            var areaStack = new StackLayout
            {
                HeightRequest = 50,
                Margin = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(areaStack, 2);
            Grid.SetColumn(areaStack, 1);

            var areaPicker = new CustomFramePicker { HeightRequest = 50 };
            areaPicker.SetBinding(CustomFramePicker.IsEmptyCommandProperty, "SelectedAreaCommand");
            areaPicker.SetBinding(CustomFramePicker.ItemsSourceProperty, "Areas");
            areaPicker.SetValue(CustomFramePicker.UnderLineColorProperty, Color.Transparent);
            areaPicker.SetValue(CustomFramePicker.HasTitleImageProperty, false);
            areaPicker.SetValue(CustomFramePicker.HasDownImageProperty, true);
            areaPicker.SetValue(CustomFramePicker.ArrowColorProperty, Color.Black);
            areaPicker.PlaceholderStyle = (Style)Application.Current.Resources["CenteralizedBlackLabel"];
            areaPicker.TitleStyle = (Style)Application.Current.Resources["CenteralizedBlackLabel"];
            areaPicker.Placeholder = (string)new TranslateExtension { Text = "areaHeader" }.ProvideValue(null);
            areaPicker.SetBinding(CustomFramePicker.SelectedItemProperty, "SelectedArea", BindingMode.TwoWay);
            areaStack.Children.Add(areaPicker);

            var areaValidation = new CustomValidation();
            areaValidation.SetBinding(CustomValidation.ValidationCommandProperty, "ValidateAreaCommand");
            areaValidation.SetBinding(CustomValidation.ValidatableObjectProperty, "SelectedAreaValue", BindingMode.TwoWay);
            areaStack.Children.Add(areaValidation);
            formGrid.Children.Add(areaStack);

            // Suggested addresses
            var suggestionsList = new ListView();
            Grid.SetRow(suggestionsList, 1);
            Grid.SetRowSpan(suggestionsList, 2);
            Grid.SetColumnSpan(suggestionsList, 2);
            suggestionsList.SetBinding(IsVisibleProperty, "HasSuggestedLocations");
            suggestionsList.BackgroundColor = Color.White;
            suggestionsList.Margin = new Thickness(6, 10);
            suggestionsList.HorizontalOptions = LayoutOptions.FillAndExpand;
            suggestionsList.VerticalOptions = LayoutOptions.FillAndExpand;
            suggestionsList.SetBinding(ListView.ItemsSourceProperty, "SuggestedLocations");
            suggestionsList.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
            suggestionsList.SeparatorVisibility = SeparatorVisibility.None;
            suggestionsList.HasUnevenRows = true;
            suggestionsList.RowHeight = 35;

            var itemTemplate = new DataTemplate(CreateAddressCell);
            suggestionsList.ItemTemplate = itemTemplate;
            formGrid.Children.Add(suggestionsList);

            // Save
            var saveButton = new Button
            {
                BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = (string)new TranslateExtension { Text = "saveLocationText" }.ProvideValue(null),
                TextColor = Color.White,
                FontFamily = "CircularStdMedium",
                FontSize = 15,
                BorderColor = (Color)Application.Current.Resources["PrimaryColor"],
                CornerRadius = 5
            };
            Grid.SetRow(saveButton, 3);
            Grid.SetColumnSpan(saveButton, 2);
            saveButton.SetBinding(Button.CommandProperty, "SetLocation");
            formGrid.Children.Add(saveButton);

            bottomFrame.Content = formGrid;
            mainGrid.Children.Add(bottomFrame);

            contentPage.ContentView = mainGrid;
            Content = contentPage;
        }
    }
}
