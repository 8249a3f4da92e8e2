/*
 * Builds the driver's trip details screen in code as one vertical StackLayout, with each child
 * bound by path to the page's binding context. Some children are kept in page members rather than
 * locals. Their tap actions are wired by CreateTap, which binds a TapGestureRecognizer's command,
 * and sometimes its parameter, to view-model paths. HasTextConverter turns a message string into a
 * visibility flag, so empty messages take no space. The bindings resolve against whatever
 * BindingContext the page holds and update when it changes.
 */
using System;
using System.Globalization;
using SkiaRate;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    using View = Xamarin.Forms.View;
    public sealed partial class TripDetailsPage
    {
        /// <summary>
        /// The order of the Children list below sets the top-to-bottom order on screen. Each call
        /// creates new instances and reassigns the page members to them.
        /// </summary>
        private View CreateTripDetailsContent()
        {
            // The page heading and busy state follow HeaderTitle and IsBusy whenever the view
            // model raises changes for them.
            this.SetBinding(TitleProperty, "HeaderTitle");
            this.SetBinding(IsBusyProperty, "IsBusy");

            var carousel = new global::CarouselView.FormsPlugin.Abstractions.CarouselViewControl();
            // This path is nested, so if VehicleDetailsModel is null the path cannot resolve and
            // the carousel shows no images.
            carousel.SetBinding(global::CarouselView.FormsPlugin.Abstractions.CarouselViewControl.ItemsSourceProperty, "VehicleDetailsModel.CarouselImages");

            IndicatorView = new Xamarin.Forms.IndicatorView();

            OpenVehicleDetailsNameButton = new Label();
            OpenVehicleDetailsNameButton.SetBinding(Label.TextProperty, "VehicleDetailsModel.VehicleMakeAndModelAndManufactureYear");
            // The name label and the reviews label both bind to OpenVehicleDetailsCommand, so a
            // tap on either one runs the same command.
            OpenVehicleDetailsNameButton.GestureRecognizers.Add(CreateTap("OpenVehicleDetailsCommand"));

            var rating = new RatingView();
            rating.SetBinding(RatingView.ValueProperty, "VehicleRate");

            OpenVehicleDetailsReviewsButton = new Label();
            OpenVehicleDetailsReviewsButton.SetBinding(Label.TextProperty, "VehicleDetailsModel.VehicleBookingsAndReviews");
            OpenVehicleDetailsReviewsButton.GestureRecognizers.Add(CreateTap("OpenVehicleDetailsCommand"));

            // One-way, so the date picker, which keeps only the date, never writes midnight back
            // over the booking's time.
            var bookFromDate = new DatePicker();
            bookFromDate.SetBinding(DatePicker.DateProperty, "BookingDetails.BookFrom", BindingMode.OneWay);
            var bookToDate = new DatePicker();
            bookToDate.SetBinding(DatePicker.DateProperty, "BookingDetails.BookTo", BindingMode.OneWay);
            // The time pickers show the time of day of the same BookFrom and BookTo values as the
            // date pickers above.
            var bookFromTime = new TimePicker();
            // The path reads the TimeOfDay property of the DateTime struct. Because the binding is
            // one-way, it never has to set that read-only property.
            bookFromTime.SetBinding(TimePicker.TimeProperty, "BookingDetails.BookFrom.TimeOfDay", BindingMode.OneWay);
            var bookToTime = new TimePicker();
            bookToTime.SetBinding(TimePicker.TimeProperty, "BookingDetails.BookTo.TimeOfDay", BindingMode.OneWay);

            OpenGoogleMapsForPickUpButton = new Label();
            OpenGoogleMapsForPickUpButton.SetBinding(Label.TextProperty, "PickupAddressText");
            // Pickup and drop-off share OpenGoogleMapsCommand and tell themselves apart only by
            // the parameter. For example, this tap passes the current PickupAddressText string,
            // and the drop-off tap passes DropOffAddressText.
            OpenGoogleMapsForPickUpButton.GestureRecognizers.Add(CreateTap("OpenGoogleMapsCommand", "PickupAddressText"));

            OpenPickupDeliveryLocationButton = new Label();
            // Only IsDeliveryAvailable is bound here, as visibility. This label gets no text
            // binding, so it shows only while delivery is available.
            OpenPickupDeliveryLocationButton.SetBinding(IsVisibleProperty, "IsDeliveryAvailable");
            OpenPickupDeliveryLocationButton.GestureRecognizers.Add(CreateTap("OpenPickupDeliveryLocationCommand"));

            OpenGoogleMapsForDropOffButton = new Label();
            OpenGoogleMapsForDropOffButton.SetBinding(Label.TextProperty, "DropOffAddressText");
            OpenGoogleMapsForDropOffButton.GestureRecognizers.Add(CreateTap("OpenGoogleMapsCommand", "DropOffAddressText"));

            OpenDropOffDeliveryLocationButton = new Label();
            OpenDropOffDeliveryLocationButton.SetBinding(IsVisibleProperty, "IsDeliveryAvailable");
            OpenDropOffDeliveryLocationButton.GestureRecognizers.Add(CreateTap("OpenDropOffDeliveryLocationCommand"));

            var stateLabel = new Label();
            stateLabel.SetBinding(Label.TextProperty, "StateMessage");
            // Text and visibility bind the same property. The converter hides the label when
            // StateMessage is null or empty, so no blank row is left.
            stateLabel.SetBinding(IsVisibleProperty, "StateMessage", converter: new HasTextConverter());

            var bodyLabel = new Label();
            bodyLabel.SetBinding(Label.TextProperty, "BodyMessage");
            bodyLabel.SetBinding(IsVisibleProperty, "BodyMessage", converter: new HasTextConverter());

            var ownerImage = new Image();
            ownerImage.SetBinding(Image.SourceProperty, "OwnerImage");
            var ownerName = new Label();
            ownerName.SetBinding(Label.TextProperty, "OwnerName");

            GoToOwnerProfileButton = new Grid();
            GoToOwnerProfileButton.GestureRecognizers.Add(CreateTap("GoToOwnerProfileCommand"));
            // The image sits in column 0 and the name in column 1 of row 0. The tap is on the grid
            // itself, so a tap on either child opens the owner profile.
            GoToOwnerProfileButton.Children.Add(ownerImage, 0, 0);
            GoToOwnerProfileButton.Children.Add(ownerName, 1, 0);

            CallOwnerButton = new Image();
            AlredorButton = new StackLayout();

            return new StackLayout
            {
                Children =
                {
                    carousel,
                    IndicatorView,
                    OpenVehicleDetailsNameButton,
                    rating,
                    OpenVehicleDetailsReviewsButton,
                    bookFromDate,
                    bookToDate,
                    bookFromTime,
                    bookToTime,
                    OpenGoogleMapsForPickUpButton,
                    OpenPickupDeliveryLocationButton,
                    OpenGoogleMapsForDropOffButton,
                    OpenDropOffDeliveryLocationButton,
                    stateLabel,
                    bodyLabel,
                    GoToOwnerProfileButton,
                    CallOwnerButton,
                    AlredorButton
                }
            };
        }

        /// <summary>
        /// The command and its optional parameter are bound on the recognizer. They resolve against
        /// the binding context it takes from the view it is added to. When parameterPath is null,
        /// no parameter binding is made and the command receives a null parameter.
        /// </summary>
        private static TapGestureRecognizer CreateTap(string commandPath, string parameterPath = null)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            if (parameterPath != null)
            {
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterPath);
            }
            return tap;
        }

        private sealed class HasTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only a non-empty string gives true. Null, "" and any non-string value, which
                // fails the cast, give false.
                return !string.IsNullOrEmpty(value as string);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // These bindings never write back to the source, and DoNothing makes sure any
                // attempt to convert back leaves the source unchanged.
                return Binding.DoNothing;
            }
        }
    }
}
