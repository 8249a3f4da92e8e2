/*
 * Builds this card's visual tree in code rather than XAML. The root is an expander. Its header
 * shows the vehicle image, name, remove button, address, dates, total, booking status and an
 * arrow. Its body shows the invoice on success or the error message on failure. A tinted overlay
 * appears once the item is checked out. Tap bindings resolve commands on the nearest
 * CartPageViewModel context and pass the card's own CartItem, so the page command knows which item
 * was tapped.
 */
using Core.FE.XAM.Extensions.Markup;
using Dalberex.Common.Constants;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Core.FE.XAM.Converters;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Effects;
using ReactiveUI;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;
using TranslateExtension = Dalberex.Modules.Vehicle.Resources.TranslateExtension;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    public sealed partial class CartItemCard : ReactiveContentView<CartItem>
    {
        /// <summary>
        /// Composite format handed as the converter parameter for both the start and end date
        /// bindings.
        /// </summary>
        private const string DateFormat = "{0:ddd, dd MMM, HH:mm tt}";

        /// <summary>
        /// Assigned only inside InitializeComponent, so it is null until that runs.
        /// </summary>
        private Expander MainExpander;
        private Image RemoveItemFromCartButton;

        /// <summary>
        /// The overlay's triggers switch on IsSuccessfullyBooked: null gives transparent, False
        /// gives red and True gives green.
        /// </summary>
        private void InitializeComponent()
        {
            var numberFormatterConverter = new NumberFormatterConverter();
            var dateTimeFormatterConverter = new DateTimeFormatterConverter();
            var imageConverter = new ImageConverter();

            Margin = new Thickness(0);
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(0);
            this.Resources.Add("NumberFormatterConverter", numberFormatterConverter);
            this.Resources.Add("DateTimeFormatterConverter", dateTimeFormatterConverter);
            this.Resources.Add("ImageConverter", imageConverter);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            MainExpander = new Expander
            {
                StyleId = "MainExpander",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0)
            };
            Grid.SetRow(MainExpander, 0);
            Grid.SetColumn(MainExpander, 0);

            // Header
            var headerCard = new PancakeView
            {
                BackgroundColor = GetColorResource("MainBackgroundColor"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(5)
            };

            var headerGrid = new Grid
            {
                StyleClass = new List<string> { "StrippedGrid" },
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10),
                RowSpacing = 10,
                ColumnSpacing = 10
            };
            for (int row = 0; row < 6; row++)
            {
                headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(92) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var vehicleImage = new CachedImage
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(vehicleImage, 0);
            Grid.SetRowSpan(vehicleImage, 6);
            Grid.SetColumn(vehicleImage, 0);
            SetTouchCommand(vehicleImage, "GoToVehicleDetailsCommand");
            TouchEffect.SetNativeAnimation(vehicleImage, true);
            vehicleImage.SetBinding(CachedImage.SourceProperty, new Binding("Vehicle.Images.ProfileImage", converter: imageConverter));
            headerGrid.Children.Add(vehicleImage);

            var vehicleNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            };
            Grid.SetRow(vehicleNameLabel, 0);
            Grid.SetColumn(vehicleNameLabel, 1);
            Grid.SetColumnSpan(vehicleNameLabel, 2);
            vehicleNameLabel.SetBinding(Label.TextProperty, new Binding("Vehicle.VehicleMakeAndModelAndManufactureYear"));
            SetTouchCommand(vehicleNameLabel, "GoToVehicleDetailsCommand");
            TouchEffect.SetNativeAnimation(vehicleNameLabel, true);
            headerGrid.Children.Add(vehicleNameLabel);

            RemoveItemFromCartButton = new Image
            {
                StyleId = "RemoveItemFromCartButton",
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(RemoveItemFromCartButton, 0);
            Grid.SetColumn(RemoveItemFromCartButton, 1);
            Grid.SetColumnSpan(RemoveItemFromCartButton, 2);
            SetTouchCommand(RemoveItemFromCartButton, "RemoveItemFromCartCommand");
            RemoveItemFromCartButton.Source = CreateIcon("\uF057");
            headerGrid.Children.Add(RemoveItemFromCartButton);

            var addressLabel = CreateDetailLabel(1);
            addressLabel.SetBinding(Label.TextProperty, new Binding("BookCriteria.PickupDeliveryLocation.AddressDetails")
            {
                TargetNullValue = " -",
                FallbackValue = " -"
            });
            headerGrid.Children.Add(addressLabel);

            var startDateLabel = CreateDetailLabel(2);
            startDateLabel.SetBinding(Label.TextProperty, new Binding("BookCriteria.StartDate", converter: dateTimeFormatterConverter, converterParameter: DateFormat)
            {
                TargetNullValue = " -",
                FallbackValue = " -"
            });
            headerGrid.Children.Add(startDateLabel);

            var endDateLabel = CreateDetailLabel(3);
            endDateLabel.SetBinding(Label.TextProperty, new Binding("BookCriteria.EndDate", converter: dateTimeFormatterConverter, converterParameter: DateFormat)
            {
                TargetNullValue = " -",
                FallbackValue = " -"
            });
            headerGrid.Children.Add(endDateLabel);

            var totalStack = new StackLayout
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(0),
                Spacing = 0
            };
            Grid.SetRow(totalStack, 1);
            Grid.SetRowSpan(totalStack, 3);
            Grid.SetColumn(totalStack, 2);
            SetTouchCommand(totalStack, "GoToVehicleDetailsCommand");
            TouchEffect.SetNativeAnimation(totalStack, true);

            var totalLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#E20C0C"),
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 20
            };
            totalLabel.SetBinding(Label.TextProperty, new Binding("Invoice.Total", converter: numberFormatterConverter, converterParameter: "{0}"));
            totalStack.Children.Add(totalLabel);

            var totalCaptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("totalCost"),
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontAttributes = FontAttributes.Bold,
                FontSize = 10
            };
            totalStack.Children.Add(totalCaptionLabel);
            headerGrid.Children.Add(totalStack);

            var separator = new BoxView
            {
                BackgroundColor = Color.FromHex("#EBEBEB"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(separator, 4);
            Grid.SetColumn(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            headerGrid.Children.Add(separator);

            var bookingStatusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Translate("bookingInvoice"),
                TextColor = Color.FromHex("#E20C0C"),
                FontFamily = "CircularStdMedium",
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            Grid.SetRow(bookingStatusLabel, 5);
            Grid.SetColumn(bookingStatusLabel, 1);
            Grid.SetColumnSpan(bookingStatusLabel, 2);
            var bookingFailedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSuccessfullyBooked"),
                Value = "False"
            };
            bookingFailedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("bookingFailed") });
            bookingStatusLabel.Triggers.Add(bookingFailedTrigger);
            var bookingSucceededTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSuccessfullyBooked"),
                Value = "True"
            };
            bookingSucceededTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("bookingSuccessful") });
            bookingStatusLabel.Triggers.Add(bookingSucceededTrigger);
            headerGrid.Children.Add(bookingStatusLabel);

            var expandIcon = new Image
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(expandIcon, 5);
            Grid.SetColumn(expandIcon, 1);
            Grid.SetColumnSpan(expandIcon, 2);

            var collapsedGlyph = new TranslateInputExtension();
            collapsedGlyph.SetValue(TranslateInputExtension.LtrObjectProperty, "〉");
            collapsedGlyph.SetValue(TranslateInputExtension.RtlObjectProperty, "〈");
            var collapsedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = CreateExpanderBinding(),
                Value = "False"
            };
            collapsedTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = CreateIcon((string)((IMarkupExtension)collapsedGlyph).ProvideValue(null))
            });
            expandIcon.Triggers.Add(collapsedTrigger);

            var expandedTrigger = new DataTrigger(typeof(Image))
            {
                Binding = CreateExpanderBinding(),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = CreateIcon("\uF078") });
            expandIcon.Triggers.Add(expandedTrigger);
            headerGrid.Children.Add(expandIcon);

            headerCard.Content = headerGrid;
            MainExpander.Header = headerCard;

            // Content
            var detailsCard = new PancakeView
            {
                BackgroundColor = GetColorResource("MainBackgroundColor"),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                CornerRadius = new CornerRadius(5)
            };

            var detailsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };

            var invoice = new InvoiceGroupComponent2
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center
            };
            invoice.SetValue(InvoiceGroupComponent2.HasTitleProperty, false);
            invoice.SetBinding(InvoiceGroupComponent2.ItemsSourceProperty, new Binding("Invoice"));
            var hideInvoiceTrigger = new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("IsSuccessfullyBooked"),
                Value = "False"
            };
            hideInvoiceTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            invoice.Triggers.Add(hideInvoiceTrigger);
            detailsStack.Children.Add(invoice);

            var errorLabel = new Label
            {
                IsVisible = false,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontFamily = "CircularStdBold",
                FontSize = 12
            };
            errorLabel.SetBinding(Label.TextProperty, new Binding("ErrorMessage"));
            var showErrorTrigger = new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("IsSuccessfullyBooked"),
                Value = "False"
            };
            showErrorTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            errorLabel.Triggers.Add(showErrorTrigger);
            detailsStack.Children.Add(errorLabel);

            detailsCard.Content = detailsStack;
            MainExpander.Content = detailsCard;
            rootGrid.Children.Add(MainExpander);

            var statusOverlay = new BoxView
            {
                InputTransparent = true,
                Opacity = 0.3,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = new CornerRadius(5)
            };
            Grid.SetRow(statusOverlay, 0);
            Grid.SetColumn(statusOverlay, 0);
            statusOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCheckedOut"));
            statusOverlay.Triggers.Add(CreateOverlayTrigger(null, Color.Transparent));
            statusOverlay.Triggers.Add(CreateOverlayTrigger("False", Color.FromHex("#FF0000")));
            statusOverlay.Triggers.Add(CreateOverlayTrigger("True", Color.FromHex("#1AA32A")));
            rootGrid.Children.Add(statusOverlay);

            Content = rootGrid;
        }

        private static Label CreateDetailLabel(int row)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#525252"),
                FontFamily = "CircularStdMedium",
                FontAttributes = FontAttributes.Bold,
                FontSize = 12
            };
            // Rows 1 to 3 of column 2 are shared with the total stack, which sits at the
            // bottom-right, so these labels stay left-aligned to avoid overlapping it.
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 2);
            SetTouchCommand(label, "GoToVehicleDetailsCommand");
            TouchEffect.SetNativeAnimation(label, true);
            return label;
        }

        private static void SetTouchCommand(BindableObject view, string commandPath)
        {
            // Finds the nearest ancestor whose BindingContext is a CartPageViewModel. "." then
            // sends this card's own context as the parameter.
            view.SetBinding(TouchEffect.CommandProperty, new Binding(commandPath,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CartPageViewModel))));
            view.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
        }

        /// <summary>
        /// Ancestor level 1 finds the nearest Expander, so the arrow icon follows
        /// this card's own expander state.
        /// </summary>
        private static Binding CreateExpanderBinding()
        {
            return new Binding("IsExpanded",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander), 1));
        }

        private static DataTrigger CreateOverlayTrigger(object value, Color color)
        {
            var trigger = new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("IsSuccessfullyBooked"),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = color });
            return trigger;
        }

        private static FontImageSource CreateIcon(string glyph)
        {
            return new FontImageSource
            {
                FontFamily = "FA-S",
                Size = 18,
                Color = GetColorResource("PrimaryColor"),
                Glyph = glyph
            };
        }

        private static Color GetColorResource(string key)
        {
            // Both keys used here, MainBackgroundColor and PrimaryColor, must exist in the
            // application resources, or the lookup or cast fails.
            return (Color)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // The translation is resolved once when the card is built, so a later culture change
            // won't update the label text.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
	}
}
