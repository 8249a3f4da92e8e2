/*
 * Builds the trip details page in code. The constructor attaches tap recognizers to labels and
 * carousels and gives all four inspection carousels the same image-and-description template. It
 * also sets item templates for the invoice and payment lists and calls the binding helpers. Last,
 * it places everything in one scrolling stack in a fixed top-to-bottom order. Gesture recognizers
 * and layouts are fields so the class can reach them after construction.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Controls;
using Dalberex.Modules.Vehicle.Resources;
using SkiaRate;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    using CarouselView = Xamarin.Forms.CarouselView;

    public sealed partial class TripDetailsPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these controls already exist when
        /// it wires gestures and builds the layout.
        /// </summary>
        private readonly RatingView OwnerRating = new RatingView();
        private readonly TapGestureRecognizer CallOwnerTapGesture = new TapGestureRecognizer();
        private readonly StackLayout AutoCareInspectionLayout = new StackLayout();
        private readonly TapGestureRecognizer AlredorTapGesture = new TapGestureRecognizer();
        /// <summary>
        /// A 1-unit-high box acts as a thin separator line under the inspection link.
        /// </summary>
        private readonly BoxView AutoCareInspectionSeparator = new BoxView { HeightRequest = 1 };
        private readonly Label TotalKmsLabel = new Label();
        private readonly StackLayout KmPackageLayout = new StackLayout();
        private readonly Label ExtraKmsLabel = new Label();
        private readonly StackLayout InvoiceLinesLayout = new StackLayout();
        private readonly StackLayout PaymentMethodLayout = new StackLayout();
        private readonly StackLayout StartInspectionLayout = new StackLayout();
        private readonly Label FuelLevelAtStartValue = new Label();
        /// <summary>
        /// Read-only entries show odometer readings without letting the user edit them.
        /// </summary>
        private readonly Entry OdometerAtStartValue = new Entry { IsReadOnly = true };
        private readonly TapGestureRecognizer ExteriorAtStartTapGesture = new TapGestureRecognizer();
        private readonly CarouselView ExteriorAtStartCarousel = new CarouselView { HeightRequest = 120 };
        private readonly TapGestureRecognizer InteriorAtStartTapGesture = new TapGestureRecognizer();
        private readonly CarouselView InteriorAtStartCarousel = new CarouselView { HeightRequest = 120 };
        private readonly StackLayout EndInspectionLayout = new StackLayout();
        private readonly Label FuelLevelAtCompleteValue = new Label();
        private readonly Entry OdometerAtCompleteValue = new Entry { IsReadOnly = true };
        private readonly TapGestureRecognizer ExteriorAtCompleteTapGesture = new TapGestureRecognizer();
        private readonly CarouselView ExteriorAtCompleteCarousel = new CarouselView { HeightRequest = 120 };
        private readonly TapGestureRecognizer InteriorAtCompleteTapGesture = new TapGestureRecognizer();
        private readonly CarouselView InteriorAtCompleteCarousel = new CarouselView { HeightRequest = 120 };
        private readonly Button MainButton = new Button { StyleId = nameof(MainButton), Text = AppResource.pickup };
        private readonly TapGestureRecognizer ContactUsTapGesture = new TapGestureRecognizer();
        /// <summary>
        /// These fields start as null, unlike the readonly controls above, which exist before the
        /// constructor body runs.
        /// </summary>
        private IndicatorView IndicatorView;
        private Label OpenVehicleDetailsNameButton;
        private Label OpenVehicleDetailsReviewsButton;
        private Label OpenPickupDeliveryLocationButton;
        private Label OpenGoogleMapsForPickUpButton;
        private Label OpenDropOffDeliveryLocationButton;
        private Label OpenGoogleMapsForDropOffButton;
        private Grid GoToOwnerProfileButton;
        private Image CallOwnerButton;
        private StackLayout AlredorButton;

        public TripDetailsPage()
        {
            var details = CreateTripDetailsContent();
            // Labels have no click event, so taps on them are caught by the recognizers attached
            // here.
            var callOwner = new Label { Text = AppResource.callOwner };
            callOwner.GestureRecognizers.Add(CallOwnerTapGesture);
            var alredor = new Label { Text = AppResource.autoCareInspection };
            alredor.GestureRecognizers.Add(AlredorTapGesture);
            AutoCareInspectionLayout.Children.Add(alredor);
            // Each carousel gets its own recognizer, so taps on the four galleries can be told
            // apart.
            ExteriorAtStartCarousel.GestureRecognizers.Add(ExteriorAtStartTapGesture);
            InteriorAtStartCarousel.GestureRecognizers.Add(InteriorAtStartTapGesture);
            ExteriorAtCompleteCarousel.GestureRecognizers.Add(ExteriorAtCompleteTapGesture);
            InteriorAtCompleteCarousel.GestureRecognizers.Add(InteriorAtCompleteTapGesture);
            // All four carousels share one template shape. Items are expected to expose Image,
            // shown through ImageConverter, and Description.
            foreach (var carousel in new[] { ExteriorAtStartCarousel, InteriorAtStartCarousel, ExteriorAtCompleteCarousel, InteriorAtCompleteCarousel })
            {
                carousel.ItemTemplate = new DataTemplate(() =>
                {
                    var image = new Image { HeightRequest = 100 };
                    image.SetBinding(Image.SourceProperty, "Image", converter: new ImageConverter());
                    var description = new Label();
                    description.SetBinding(Label.TextProperty, "Description");
                    return new StackLayout { Children = { image, description } };
                });
            }

            // Each item is bound as a whole (path ".") to the component's ItemsSource.
            BindableLayout.SetItemTemplate(InvoiceLinesLayout, new DataTemplate(() =>
            {
                var invoice = new InvoiceGroupComponent2();
                invoice.SetBinding(InvoiceGroupComponent2.ItemsSourceProperty, ".");
                // Inside a template the binding context is the item, so the tooltip command is
                // read from this page's BindingContext to reach the page-level command.
                invoice.SetBinding(InvoiceGroupComponent2.ToolTipCommandProperty, new Binding("BindingContext.ShowDescriptionCommand", source: this));
                return invoice;
            }));
            BindableLayout.SetItemTemplate(PaymentMethodLayout, new DataTemplate(() =>
            {
                var method = new Label();
                // The two values are joined with two spaces: PaymentMethod "Card" and PaymentValue
                // 250 show as "Card  250".
                method.SetBinding(Label.TextProperty, new MultiBinding { Bindings = { new Binding("PaymentMethod"), new Binding("PaymentValue") }, StringFormat = "{0}  {1}" });
                return method;
            }));
            KmPackageLayout.Children.Add(TotalKmsLabel);
            KmPackageLayout.Children.Add(ExtraKmsLabel);
            // Both inspection sections list fuel, odometer, exterior and interior in the same
            // order.
            StartInspectionLayout.Children.Add(FuelLevelAtStartValue);
            StartInspectionLayout.Children.Add(OdometerAtStartValue);
            StartInspectionLayout.Children.Add(ExteriorAtStartCarousel);
            StartInspectionLayout.Children.Add(InteriorAtStartCarousel);
            EndInspectionLayout.Children.Add(FuelLevelAtCompleteValue);
            EndInspectionLayout.Children.Add(OdometerAtCompleteValue);
            EndInspectionLayout.Children.Add(ExteriorAtCompleteCarousel);
            EndInspectionLayout.Children.Add(InteriorAtCompleteCarousel);
            var contactUs = new Label { Text = AppResource.contactSupport };
            var contactUsButton = new Button { Text = AppResource.contactUs };
            var cancelTripButton = new Button { Text = AppResource.cancelTrip };
            // The two buttons are locals, not fields, so this call is where they are handed over
            // for command binding.
            BindTripCommands(contactUsButton, cancelTripButton);
            contactUs.GestureRecognizers.Add(ContactUsTapGesture);
            // Runs after every control and template above is created and before Content is
            // assigned.
            InitializeTripBindings();
            // The stack's child order is the on-screen order, so moving an entry here moves that
            // section on the page.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        details, OwnerRating, callOwner, AutoCareInspectionLayout, AutoCareInspectionSeparator, KmPackageLayout,
                        InvoiceLinesLayout, PaymentMethodLayout, StartInspectionLayout, EndInspectionLayout, MainButton, contactUs,
                        contactUsButton, cancelTripButton
                    }
                }
            };
        }
    }
}
