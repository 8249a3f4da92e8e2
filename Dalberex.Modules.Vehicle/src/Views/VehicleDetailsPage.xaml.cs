/*
 * Builds the vehicle details screen in code: a fixed header row with back and edit buttons, then a
 * scrolling column with an image carousel, its page indicator and a stack of vehicle details.
 * Every text, value, item list and command comes from a binding against the page's BindingContext,
 * so the controls stay empty until a context with those paths is assigned. Visibility of the edit
 * button and of the rating, bookings and price sections, along with the main button's text and
 * command, is bound under VehicleStateManager, so that object decides which parts appear. The
 * constructor builds the tree once, and later changes reach the screen only through binding
 * updates.
 */
using SkiaRate;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views
{
    using View = Xamarin.Forms.View;
    using CarouselView = Xamarin.Forms.CarouselView;
    public sealed partial class VehicleDetailsPage : ContentPage
    {
        /// <summary>
        /// One instance fills two roles: the carousel links to it through IndicatorView, and it is
        /// also placed in the scrolling column directly below the carousel.
        /// </summary>
        private IndicatorView indicator;

        public VehicleDetailsPage()
        {
            Content = BuildLayout();
        }

        private View BuildLayout()
        {
            var backButton = new Button { Text = "Back", HorizontalOptions = LayoutOptions.Start };
            backButton.SetBinding(Button.CommandProperty, "GoBack");

            var editButton = new Button { Text = "Edit", HorizontalOptions = LayoutOptions.EndAndExpand };
            editButton.SetBinding(Button.CommandProperty, "OpenEditPageCommand");

            var headerTitle = new Label { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
            headerTitle.SetBinding(Label.TextProperty, "Vehicle.VehicleMakeAndModelAndManufactureYear");

            // When IsEditButtonHighlighted is false, the button is hidden and takes no space in
            // the header row.
            editButton.SetBinding(IsVisibleProperty, "VehicleStateManager.IsEditButtonHighlighted");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16, 8),
                Children = { backButton, headerTitle, editButton }
            };

            indicator = new IndicatorView
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 8)
            };

            // The linked indicator shows one dot per item in ItemsSource, so three carousel images
            // give three dots.
            var carousel = new CarouselView
            {
                HeightRequest = 240,
                IndicatorView = indicator,
                ItemTemplate = new DataTemplate(() =>
                {
                    var holder = new ContentView();
                    // The "." path binds each carousel item itself as the holder's content, so
                    // every entry in CarouselImages has to be a View; any other item type cannot
                    // be assigned to ContentProperty.
                    holder.SetBinding(ContentView.ContentProperty, ".");
                    return holder;
                })
            };
            carousel.SetBinding(ItemsView.ItemsSourceProperty, "Vehicle.CarouselImages");

            var tagLabel = new Label { FontSize = 12 };
            tagLabel.SetBinding(Label.TextProperty, "VehicleStateManager.TagText");

            var titleLabel = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold };
            titleLabel.SetBinding(Label.TextProperty, "Vehicle.VehicleMakeAndModelAndManufactureYear");

            var ratingView = new RatingView { HeightRequest = 20, HorizontalOptions = LayoutOptions.Start };
            // VehicleRate is read from the root binding context, not from Vehicle or
            // VehicleStateManager.
            ratingView.SetBinding(RatingView.ValueProperty, "VehicleRate");

            var ratingSection = new StackLayout { Children = { ratingView } };
            // Wrapping the rating in its own StackLayout lets a single visibility binding show or
            // hide the whole section; the bookings and price sections below follow the same
            // pattern.
            ratingSection.SetBinding(IsVisibleProperty, "VehicleStateManager.IsRatingVisible");

            var bookingsAndReviewsLabel = new Label();
            bookingsAndReviewsLabel.SetBinding(Label.TextProperty, "Vehicle.VehicleBookingsAndReviews");

            var bookingsAndReviewsSection = new StackLayout { Children = { bookingsAndReviewsLabel } };
            bookingsAndReviewsSection.SetBinding(IsVisibleProperty, "VehicleStateManager.IsBookingsAndReviewsVisible");

            var tripPreferenceLabel = new Label { FontAttributes = FontAttributes.Bold };
            tripPreferenceLabel.SetBinding(Label.TextProperty, "VehicleTripPreference");

            var priceSection = new StackLayout { Children = { tripPreferenceLabel } };
            priceSection.SetBinding(IsVisibleProperty, "VehicleStateManager.IsPriceVisible");

            var carStateLabel = new Label();
            carStateLabel.SetBinding(Label.TextProperty, "VehicleStateManager.CarStateText");

            var mainButtonLabel = new Label { IsVisible = false };
            mainButtonLabel.SetBinding(Label.TextProperty, "VehicleStateManager.MainButtonText");

            var mainButton = new Button();
            mainButton.SetBinding(Button.TextProperty, "VehicleStateManager.MainButtonText");
            mainButton.SetBinding(Button.CommandProperty, "VehicleStateManager.ButtonCommand");

            var addressTitleLabel = new Label { FontAttributes = FontAttributes.Bold };
            addressTitleLabel.SetBinding(Label.TextProperty, "Vehicle.Address.Details");

            var addressLabel = new Label();
            addressLabel.SetBinding(Label.TextProperty, "Vehicle.Address.Details");

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "Vehicle.Description");

            var typeLabel = new Label();
            typeLabel.SetBinding(Label.TextProperty, "Vehicle.Type");

            var rtlLabel = new Label();
            rtlLabel.SetBinding(Label.TextProperty, "RTL");

            var featuresLayout = new StackLayout();
            // BindableLayout creates one Label per item in Vehicle.Features, showing that item's
            // Name. There is no virtualization, so five features add five labels to the details
            // stack.
            BindableLayout.SetItemTemplate(featuresLayout, new DataTemplate(() =>
            {
                var featureLabel = new Label();
                featureLabel.SetBinding(Label.TextProperty, "Name");
                return featureLabel;
            }));
            featuresLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Vehicle.Features");

            var details = new StackLayout
            {
                Padding = new Thickness(16),
                Spacing = 8,
                Children =
                {
                    tagLabel,
                    titleLabel,
                    ratingSection,
                    bookingsAndReviewsSection,
                    priceSection,
                    carStateLabel,
                    mainButtonLabel,
                    mainButton,
                    addressTitleLabel,
                    addressLabel,
                    descriptionLabel,
                    typeLabel,
                    rtlLabel,
                    featuresLayout
                }
            };

            // The header sits outside the ScrollView, so it stays in place while the carousel,
            // indicator and details scroll together. FillAndExpand gives the ScrollView all the
            // height left below the header.
            return new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    header,
                    new ScrollView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = new StackLayout
                        {
                            Spacing = 0,
                            Children = { carousel, indicator, details }
                        }
                    }
                }
            };
        }
    }
}
