/*
 * End-to-end scenarios for the driver side of the app. Every test calls Start with Driver and a
 * set of canned replies, each keyed by a verb and a path, then acts through Phone by tapping,
 * typing, opening links, answering dialogs and scrolling, or delivers a notification with Push. It
 * then checks the screen text with See or with the strings that Phone calls return, and checks the
 * requests the app sent with Sent or Server.Requests. Replies left out of a test's Start call are
 * the ones that scenario is not meant to depend on. The tests share one booking fixture and run in
 * the jobs collection.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another, so these scenarios never run in
    /// parallel with the other tests placed in JobsCollection.
    /// </summary>
    [Collection(JobsCollection.Name)]
    public sealed class DriverJobTests : JobTest
    {
        /// <summary>
        /// Shared booking reply used as the driver bookings list entry and as booking details in
        /// several tests. It names the owner "Omar Owner", whose label the tests tap, and a two-day
        /// window whose end date the cancelled-booking test expects to see.
        /// </summary>
        private static readonly object _booking = new { booking_code = "B-7", vehicle_summary = new { code = "V-7" }, booking_status = 1, owner_name = "Omar Owner", book_from = "2026-12-20T10:00:00", book_to = "2026-12-22T10:00:00" };

        [Fact]
        public void the_driver_browses_vehicles_from_the_first_tab()
        {
            // The filter reply holds one car with GPS coordinates so the list can show "Kia Rio".
            // The other lookups answer with empty arrays so the filter screen can open without
            // data.
            Start(Driver, Answer("POST vehicle/filter", new { Vehicles = new[] { new { code = "V-7", make_and_model = "Kia Rio", address = new { gps = new { latitude = 30.05, longitude = 31.24 } } } }, TotalCount = 1 }), Answer("GET vehicle/high_seasons", new object[0]),
                Answer("GET vehicle/makes", new object[0]), Answer("GET identity/cities_with_areas_details", new object[0]), Answer("GET vehicle/vehicle_types/iconed", new object[0]));

            See("BrowseVehicleListPage");
            Sent("POST", "vehicle/filter");
            See("Kia Rio");

            Phone.Tap("Filters button text");
            Phone.Tap("Pricing");
            Phone.Tap("Car details");
            Phone.Tap("Manual");
            Phone.Type("MinYearEntryValue", "2015");
            // The string a Phone tap returns is screen text. Here the selected radio image must
            // sit directly above the "Week header" label, which shows that the week option became
            // the chosen one.
            Assert.Contains("image selected_radio_button (tap)\n  label \"Week header\"", Phone.Tap("Week header"));
            Phone.Tap("Apply upper header");
            // Applying the filters sends a new filter request some time after the tap. The lambda
            // calls Sent again on each spin for up to 10000 ms until the body carries the typed
            // minimum year as a number.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("\"year_from\":2015"), 10000));
            // The Manual transmission tap is expected to go out as transmission_type 1 in the same
            // filter body.
            Assert.Contains("\"transmission_type\":1", Sent("POST", "vehicle/filter").Body);

            Phone.Tap("Booking time label");
            Phone.Tap("Set date text");
            Phone.Tap("RightButton");
            Phone.Tap("10");
            // Next month's 10th, the day tapped after RightButton. If today is the 15th,
            // AddMonths(1) gives the 15th of next month and AddDays(10 - 15) moves it back to the
            // 10th. On the 31st before a 30-day month, AddMonths clamps to the 30th and
            // AddDays(-20) still lands on the 10th.
            var start = DateTime.Today.AddMonths(1).AddDays(10 - DateTime.Today.AddMonths(1).Day);
            // Invariant-culture month/year and weekday names, so the expected labels match English
            // text on any machine culture.
            See($"label \"{start.ToString("MMM yyyy", CultureInfo.InvariantCulture)}\"", $"label \"{start.ToString("dddd", CultureInfo.InvariantCulture)}\"");
        }

        [Fact]
        public void the_list_loads_its_next_page_at_the_end_and_the_map_searches_the_area_it_shows()
        {
            // Local builder for a filter result whose model name equals its code. Only the
            // latitude varies, which gives the two cars separate map points.
            object Car(string code, double latitude) => new { code, make_and_model = code, address = new { gps = new { latitude, longitude = 31.24 } } };
            // Two cars are returned with TotalCount 4 and HasMoreToLoad true, so reaching the end
            // of the list must ask the server for another page.
            Start(Driver, Answer("POST vehicle/filter", new { Vehicles = new[] { Car("V-7", 30.05), Car("V-8", 30.06) }, TotalCount = 4, HasMoreToLoad = true }));
            See("V-8");

            Phone.Tap("ViewListImage");
            Phone.Scroll("VehiclesListView");
            // Scrolling the list to its end is expected to request page 2. The test polls because
            // the request is made asynchronously.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("\"PageNumber\":2"), 10000));

            Phone.Tap("ViewMapImage");
            Phone.Drag("MapControl", 30.1, 31.3);
            Phone.Tap("Search this area");
            // After the map is dragged to 30.1, 31.3, "Search this area" must send those
            // coordinates as the filter centre.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("\"Center\":{\"Lat\":30.1,\"Lon\":31.3"), 10000));
        }

        [Fact]
        public void favourite_vehicles_come_from_the_server()
        {
            // The favourites reply is an empty list with TotalCount 0. The test only checks that
            // the page opens and fetches from the server.
            Start(Driver, Answer("GET vehicle/get_favourite_cars", new { Vehicles = new object[0], TotalCount = 0 }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("FavoriteVehiclesButton");

            // The page name shows in the screen text, and the GET request proves the list came
            // from the server and not from a local store.
            See("FavoriteVehiclesPage");
            Sent("GET", "vehicle/get_favourite_cars");
        }

        [Fact]
        public void the_more_page_is_not_left_busy_after_it_opens_a_page()
        {
            Start(Driver, Answer("GET vehicle/get_favourite_cars", new { Vehicles = new object[0], TotalCount = 0 }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("FavoriteVehiclesButton");
            See("FavoriteVehiclesPage");

            // Going back to the More page must not leave it marked busy. The text Back returns
            // would contain "(busy)" if the busy state stayed set after navigation.
            Assert.DoesNotContain("(busy)", Phone.Back());
        }

        [Fact]
        public void a_shared_car_link_opens_its_details()
        {
            // Car reply with a profile image, one exterior image, one feature, one review and an
            // owner id. The test later expects the owner id in the owner profile request.
            var car = new { vehicle_code = "V-7", owner_id = "u-2002", images = new { profile_image = new { url = "https://img.example/front.jpg" }, exterior_images = new[] { new { url = "https://img.example/side.jpg" } } }, address = new { gps = new { latitude = 30.05, longitude = 31.24 } }, features = new[] { new { Name = "Sunroof" } }, vehicle_rates_and_reviews = new[] { new { DriverName = "Dina", Review = "Clean car" } } };
            // The owner profile reply supplies name, rating and response hours. The user_vehicles
            // reply gives the owner a second car, V-8, which the profile page lists.
            Start(Driver, Answer("GET vehicle/vehicle_details", car), Answer("GET identity/owner_profile", new { FirstName = "Omar", LastName = "Owner", RatingAverage = 4.5, AverageResponseHours = "0.5" }),
                Answer("GET vehicle/user_vehicles", new[] { new { vehicle_code = "V-8", make = new { Name = "Kia" }, model = new { Name = "Picanto" }, manufacture_year = 2021, trip_preferences = new { DailyRate = 300 } } }));
            See("Trips non caps");

            // Opening a view-car link with a VehicleCode goes straight to that car's details
            // without browsing.
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");

            // AverageResponseHours "0.5" must be shown as "00:30", which is half an hour. The
            // image list must put the profile image first, then the exterior images.
            See("BrowseVehicleDetailsPage", "Omar Owner", "\"4.5\"", "Response within 00:30", "Clean car", "- https://img.example/front.jpg\n  - https://img.example/side.jpg");
            Assert.Contains("V-7", Sent("GET", "vehicle/vehicle_details").Path);
            // Features beyond the first view start hidden. "Sunroof" is absent until
            // ShowOtherFeaturesButton is tapped.
            Assert.DoesNotContain("Sunroof", Phone.Screen());
            Phone.Tap("ShowOtherFeaturesButton");
            See("Sunroof");
            // Split by the map marker gives occurrences plus one. A result of 3 means the dialog
            // adds a second map at the car's coordinates beside the page's own map.
            Assert.Equal(3, Phone.Tap("ShowMapDialogButton").Split("map LocMap at 30.05,31.24").Length);
            // A result of 2 means one map is left: tapping the owner name closes the map dialog.
            Assert.Equal(2, Phone.Tap("Omar Owner").Split("map LocMap at 30.05,31.24").Length);
            Phone.Tap("ShowMapDialogButton");
            // Back also closes a reopened map dialog and leaves only the page's map.
            Assert.Equal(2, Phone.Back().Split("map LocMap at 30.05,31.24").Length);

            Phone.Tap("OpenOwnerProfileButton");
            // The profile lists the owner's other car as make, model and year, with zero bookings
            // and reviews because the reply gives no counts, and the DailyRate 300 as a per-day
            // EGP price.
            See("OwnerProfilePage", "Omar Owner", "Kia Picanto 2021 | 0 Bookings - 0 Reviews | EGP 300 | Per day");
            Assert.Contains("u-2002", Sent("GET", "identity/owner_profile").Path);

            Phone.Tap("Kia Picanto 2021");
            // Tapping the listed car opens a second details page on top of the owner profile. The
            // following assertion checks that this new details request asks for V-8.
            See("NavigationPage(4) > BrowseVehicleDetailsPage");
            Assert.Contains("V-8", Sent("GET", "vehicle/vehicle_details").Path);
        }

        [Fact]
        public void booking_a_car_starts_with_its_availability()
        {
            // Availability needs high seasons. The review step needs an expected invoice, and the
            // promo activation reply is true so a redeemed code is accepted.
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { } }), Answer("GET vehicle/high_seasons", new object[0]),
                Answer("GET payment/transactions/booking_expected_invoice", new { Total = 500 }), Answer("POST payment/booking_events/activate_user_promo_code", true));
            See("Trips non caps");
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");
            See("BrowseVehicleDetailsPage");

            Phone.Tap("BookCarButton");

            See("BookingAvailabilityPage");
            Sent("GET", "vehicle/high_seasons");

            Phone.Tap("Continue");
            Phone.Tap("Go to add promo");
            Phone.Type("Promo code", "SPRING");
            Phone.Tap("Redeem caps");
            // A promo redeemed inside the booking flow is sent with UserType 3. Compare UserType 0
            // when redeemed from the promotions page further down.
            Assert.Contains("\"UserType\":3", Sent("POST", "payment/booking_events/activate_user_promo_code").Body);
        }

        [Fact]
        public void a_delivery_address_is_found_by_search_and_priced()
        {
            // The place autocomplete and details endpoints are given as raw path tuples rather
            // than through Answer. The details reply carries coordinates and a "locality"
            // component named "Cairo".
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { } }), Answer("GET vehicle/high_seasons", new object[0]), Answer("GET payment/transactions/booking_expected_invoice", new { Total = 500 }),
                ("GET /maps/api/place/autocomplete/json", new { status = "OK", predictions = new[] { new { place_id = "P-1", description = "Cairo Tower, Zamalek", structured_formatting = new { main_text = "Cairo Tower" } } } }),
                ("GET /maps/api/place/details/json", new { status = "OK", result = new { formatted_address = "Cairo Tower", geometry = new { location = new { lat = 30.0459, lng = 31.2243 } }, address_components = new[] { new { long_name = "Cairo", types = new[] { "locality" } } } } }),
                Answer("POST vehicle/booking/earnings_with_distance", new { Earnings = 50 }));
            See("Trips non caps");
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");
            Phone.Tap("BookCarButton");
            Phone.Tap("Continue");
            Phone.Tap("Change pick up location");

            // The partial and then full query exercise search as the text changes. The pick is
            // then made from the prediction list by its description.
            Phone.Type("EditableSelectedAddress", "Cairo Towe");
            Phone.Type("EditableSelectedAddress", "Cairo Tower");
            Phone.Tap("Cairo Tower, Zamalek");

            // Picking a place must price delivery with its latitude from the details geometry.
            // That request is sent before the street and building are typed.
            Assert.Contains("30.0459", Sent("POST", "vehicle/booking/earnings_with_distance").Body);
            Phone.Type("StreetNumber", "12");
            Phone.Type("BuildingNumber", "4B");
            Phone.Tap("Set location");
            See("BookingReviewPage");
            Phone.Tap("Book");
            // The booking body must carry the locality "Cairo" as AddressDetails, the Earnings 50
            // from the distance reply as DeliveryPrice 50.0, and the typed building and street
            // numbers.
            Assert.Contains("\"AddressDetails\":\"Cairo\",\"DeliveryPrice\":50.0,\"BuildingNumber\":\"4B\",\"StreetNumber\":\"12\"", Sent("POST", "vehicle/booking/book").Body);
        }

        [Fact]
        public void a_cart_card_opens_its_car_details()
        {
            // One cart item with a fresh Guid id, its car and an empty invoice. The cart page
            // shows it with a booking invoice section.
            var item = new { Id = Guid.NewGuid(), Vehicle = new { vehicle_code = "V-7", images = new { } }, Invoice = new { } };
            Start(Driver, Answer("GET vehicle/booking-cart/current-transaction/items", new { code = "C-1", transaction = new { items = new[] { item } } }), Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { } }));
            See("Trips non caps");
            Phone.Tap("Cart label");
            See("CartPage", "Booking invoice");

            // Tapping the item's total cost opens that car's details. The path of the following
            // request must name V-7.
            Phone.Tap("Total cost");

            See("BrowseVehicleDetailsPage");
            Assert.Contains("V-7", Sent("GET", "vehicle/vehicle_details").Path);
        }

        [Fact]
        public void an_ongoing_trip_is_extended_for_its_booking()
        {
            // The trip window runs from a day before now to a day after, in sortable "s" format,
            // so the trip counts as ongoing on any run date. Both rated flags are true; with false
            // flags, the rating test below lands on the car rating page at start.
            var trip = new { trip_code = "T-7", booking_code = "B-7", trip_from = DateTime.Now.AddDays(-1).ToString("s"), trip_to = DateTime.Now.AddDays(1).ToString("s"), trip_status = 3, vehicle_rated = true, owner_rated = true, owner_name = "Omar Owner", vehicle_summary = new { code = "V-7" } };
            // The extend flow reuses the availability and review pages. extend_booking replies
            // with a new booking code, and booking details and invoices use the shared booking.
            Start(Driver, Answer("POST vehicle/trip/driver_trips", new[] { trip }), Answer("GET vehicle/trip/driver_trip_details", trip), Answer("GET vehicle/trip/trip_invoices", new[] { new { } }),
                Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { } }), Answer("POST vehicle/booking/driver_bookings", new object[0]), Answer("GET vehicle/high_seasons", new object[0]),
                Answer("GET payment/transactions/booking_expected_invoice", new { Total = 500 }), Answer("POST vehicle/booking/extend_booking", "B-8"),
                Answer("GET vehicle/booking/driver_booking_details", _booking), Answer("GET payment/transactions/booking_invoices", new { }));
            See("Trips non caps");
            Phone.Tap("Trips non caps");
            Phone.Tap("UpcomingTripsButton");
            Phone.Tap("Omar Owner");
            See("OnGoingTripPage");

            Phone.Tap("ExtendTripButton");
            See("BookingAvailabilityPage");
            Phone.Tap("Continue");
            See("BookingReviewPage");
            // On an extension, Book must post the extension rather than a new booking, as the
            // three assertions below check.
            Phone.Tap("Book");

            // The extension names the trip's own booking, B-7.
            Assert.Contains("\"BookingCode\":\"B-7\"", Sent("POST", "vehicle/booking/extend_booking").Body);
            // The invoice estimate for an extension is requested with isExtended=true in its
            // query.
            Assert.Contains("isExtended=true", Sent("GET", "payment/transactions/booking_expected_invoice").Path);
            // Request paths on the server carry an /api prefix. No plain booking may be posted
            // during an extension.
            Assert.DoesNotContain(Server.Requests, r => r.Path == "/api/vehicle/booking/book");
        }

        [Fact]
        public void the_trips_tab_lists_the_driver_bookings()
        {
            // The details reply differs from the list entry: a cancelled status and a cancelled_by
            // value that make the page read as cancelled by the driver.
            Start(Driver, Answer("POST vehicle/booking/driver_bookings", new[] { _booking }), Answer("POST vehicle/trip/driver_trips", new object[0]),
                Answer("GET vehicle/booking/driver_booking_details", new { booking_code = "B-7", vehicle_summary = new { code = "V-7" }, booking_status = 4, cancelled_by = 1, book_from = "2026-12-20T10:00:00", book_to = "2026-12-22T10:00:00" }));
            See("Trips non caps");

            Phone.Tap("Trips non caps");

            See("DriverTripPage", "Omar Owner");
            Sent("POST", "vehicle/booking/driver_bookings");
            Phone.Tap("Omar Owner");
            // The page title, the driver-cancelled text and the book_to day in month/day/year form
            // must all show.
            See("BookingDetailsPage \"Cancelled request\"", "You have cancelled", "12/22/2026");
        }

        [Fact]
        public void a_confirmed_trip_push_opens_the_trip_details()
        {
            // Local builder for a valid accident inspection whose image code and description are
            // the same text. The tests then tap one by its description.
            object Inspection(string description) => new { VehicleView = 1, Image = new { ImageCode = description, IsValid = true }, Description = description };
            // The trip details carry a completion odometer, extra kilometres and two inspections.
            // Booking invoices give one rental line. cancel_trip answers a bare success.
            Start(Driver, Answer("GET vehicle/trip/driver_trip_details", new { trip_code = "T-7", owner_name = "Omar Owner", booking_code = "B-7", odometer_at_complete = 12400, extra_kilo_meters = 40, accident_inspections = new[] { Inspection("Dent"), Inspection("Scuff") } }),
                Answer("GET vehicle/booking/driver_booking_details", _booking), Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { title = "Rental", total = 500, payment_method = 6 } } }), ("POST vehicle/trip/cancel_trip", Ok));
            See("Trips non caps");

            // A BR-CNF-D notification for T-7 raises a dialog. Its first choice is taken whatever
            // its label, which must open the trip details.
            Push("BR-CNF-D", new { trip_code = "T-7" });
            Phone.Answer(Phone.Dialogs[0].Choices[0]);

            See("TripDetailsPage", "Rental", "Pickup");
            Assert.Contains("T-7", Sent("GET", "vehicle/trip/driver_trip_details").Path);
            Phone.Tap("Cancel trip");
            Phone.Answer("Confirm");
            // Cancelling after confirmation must post the trip code. The expected message after
            // cancelling follows from the booking's payment details.
            Assert.Contains("T-7", Sent("POST", "vehicle/trip/cancel_trip").Body);
            See("Credit card cancellation five days");
            Phone.Answer("OK");

            // A TRP-CMP notification prompts with "Check", which opens the end-of-trip page
            // showing the odometer and extra kilometres from the same trip details.
            Push("TRP-CMP", new { trip_code = "T-7" });
            Phone.Answer("Check");
            See("DriverEndTripDetailsPage", "12400", "Extra kilometers 40");
            // Each inspection is listed by description, and tapping one must open its image in the
            // preview page.
            Phone.Tap("Scuff");
            See("ImagePreviewPage");
        }

        [Fact]
        public void a_completed_trip_left_unrated_is_rated_on_the_first_tab_car_then_owner()
        {
            // Both rated flags are false, so the first tab must start the rating flow: car first,
            // then owner. The trip's make and model give the car page its title.
            var trip = new { trip_code = "T-5", vehicle_rated = false, owner_rated = false, owner_id = "O-1", owner_name = "Omar Owner", vehicle_summary = new { code = "V-7", make_and_model = "Kia Rio" } };
            Start(Driver, Answer("POST vehicle/trip/driver_trips", new[] { trip }), Answer("GET vehicle/trip/driver_trip_details", trip), Answer("GET vehicle/trip/trip_invoices", new[] { new { } }),
                ("POST vehicle/driver_rate_vehicle", Ok), ("POST identity/rate_review_user", Ok));

            See("DriverRateCarPage", "Kia Rio");
            Phone.Type("RatingView", "4");
            Phone.Type("TextEditor", "Clean car");
            Phone.Tap("Continue");
            See("RatingPage", "Omar Owner");
            Phone.Type("Rating", "5");
            Phone.Type("TextEditor", "On time");
            Phone.Tap("Submit");

            // The car rating goes out as the string "4" in Rate, not as a number.
            Assert.Contains("\"Rate\":\"4\"", Sent("POST", "vehicle/driver_rate_vehicle").Body);
            Assert.Contains("On time", Sent("POST", "identity/rate_review_user").Body);
        }

        [Fact]
        public void the_driver_reports_an_accident_from_the_trip()
        {
            // odometer_at_start 12000 is the value the inspection area must show.
            var trip = new { trip_code = "T-7", trip_status = 3, vehicle_rated = true, owner_rated = true, owner_name = "Omar Owner", booking_code = "B-7", odometer_at_start = 12000, vehicle_summary = new { code = "V-7" } };
            Start(Driver, Answer("POST vehicle/trip/driver_trips", new[] { trip }), Answer("GET vehicle/trip/driver_trip_details", trip), Answer("GET vehicle/trip/trip_invoices", new[] { new { } }),
                Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { } }), Answer("POST vehicle/booking/driver_bookings", new object[0]),
                Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { Title = "Rental", Total = 500 } } }), Answer("GET vehicle/booking/driver_booking_details", _booking),
                Answer("POST vehicle/trip/accident/report_trip_accident", new { AccidentCode = "ACC-1" }), Answer("GET vehicle/trip/accident/accident_details", new { Description = "Rear bump" }));
            See("Trips non caps");
            Phone.Tap("Trips non caps");
            Phone.Tap("UpcomingTripsButton");
            See("Omar Owner");
            Phone.Tap("Omar Owner");
            See("OnGoingTripPage", "Rental");
            Phone.Tap("Open inspection area");
            // Opening the inspection area replaces the invoice content. The screen showing 12000
            // must no longer contain "Rental".
            Assert.DoesNotContain("Rental", See("12000"));

            Phone.Tap("ReportAccidentButton");

            See("DriverReportAccidentPage");
            Assert.Contains("T-7", Sent("GET", "vehicle/trip/driver_trip_details").Path);
            // Each picker is tapped and then answered with its choice, in this order. The area
            // picker comes after the city, so the city is already set when the area is chosen.
            foreach (var (picker, choice) in new[] { ("AccidentDatePicker", "2026-12-21"), ("CityPicker", "Cairo"), ("AreaPicker", "Zamalek"), ("ReportReasonPicker", "Collision"), ("WasReportedToPolicePicker", "No"), ("WasDamageToOtherCarsPicker", "No") })
            {
                Phone.Tap(picker);
                Phone.Answer(choice);
            }

            Phone.Tap("AccidentTimePicker");
            Phone.Answer("14:30");
            // The picked time shows with seconds as 14:30:00.
            See("time AccidentTimePicker = 14:30:00");

            Phone.Tap("Next");
            // Next submits the report, and the confirmation dialog is dismissed with OK. After
            // that, tapping ReportAccidentButton again must show the reported accident rather than
            // a new form.
            Phone.Answer("OK");
            Phone.Tap("ReportAccidentButton");
            See("DriverViewingAccidentReport", "Rear bump");
            // Viewing the report fetches accident details by the AccidentCode that the report
            // request returned.
            Assert.Contains("ACC-1", Sent("GET", "vehicle/trip/accident/accident_details").Path);
        }

        [Fact]
        public void payment_methods_are_read_from_the_server()
        {
            // Two cards, with C-1 preferred. A configuration entry supplies the URL that counts as
            // a successful card addition, and the card plugin URL is where adding a new card
            // starts.
            Start(Driver, Answer("GET payment/credit_cards/my_payment_methods", new { PreferredPaymentMethod = 1, Cards = new { PreferredCardCode = "C-1", Cards = new[] { new { Code = "C-1", LastFourDigits = "1111" }, new { Code = "C-2", LastFourDigits = "2222" } } } }),
                Answer("GET identity/driver_profile", new { CriminalRecord = new { VerificationStatus = 0 } }), Answer("GET identity/update_user_payment_method", true),
                Answer("GET payment/configurations/settings", new[] { new { Key = "FawryPaySuccessUrl", Value = "https://pay.example/success" } }), Answer("GET payment/credit_cards/plugin_url", "https://pay.example/card"), ("POST payment/credit_cards/sync_my_cards", Ok));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PaymentMethodsButton");

            See("PreferredPaymentMethodPage");
            Sent("GET", "payment/credit_cards/my_payment_methods");

            Phone.Tap("Submit");
            See("ManagePaymentMethodsPage");
            Phone.Tap("2222");
            Phone.Tap("Change");
            // Choosing the second card and confirming must send the preference in the query with
            // card code C-2.
            Assert.Contains("PaymentMethod=1&CreditCardCode=C-2", Sent("GET", "identity/update_user_payment_method").Path);
            Phone.Tap("Cash");
            Phone.Tap("CaptureSupportedDocumentsCommand");
            // The cash option's document capture must reach the photo capture call, which Phone
            // records as a note.
            Assert.Contains(Phone.Notes, note => note.Contains("CapturePhotoAsync"));
            Phone.Tap("Credit card");
            Phone.Tap("Add new card");
            Phone.Tap("Egyptian credit card");
            // Navigating the web view to the configured success URL, with any query, ends the card
            // addition and must make the app sync the stored cards.
            Phone.Web("https://pay.example/success?card=1");
            Sent("POST", "payment/credit_cards/sync_my_cards");
        }

        [Fact]
        public void the_payments_tab_shows_the_driver_transactions()
        {
            // One transaction whose invoice is linked to booking B-7. The booking details give a
            // card payment with card C-1, which the retry must charge.
            Start(Driver, Answer("GET payment/transactions/account_transactions", new { Transactions = new[] { new { title = "Trip invoice", amount = 300, transaction_number = "INV-1", host_number = "B-7", transaction_type = 0, transaction_status = 2, transaction_pending_action = 2 } } }),
                Answer("GET payment/transactions/invoice_details", new { invoice_number = "INV-1", host_number = "B-7" }),
                Answer("GET vehicle/booking/driver_booking_details", new { booking_code = "B-7", payment_method = 1, credit_card_code = "C-1" }), ("POST payment/credit_cards/charge_credit_card", Ok));
            See("Trips non caps");

            Phone.Tap("My payment non caps");

            See("DrarinoPaymentsPage");
            // The transactions request must carry MobilePhoneNumber in its query.
            Assert.Contains("MobilePhoneNumber", Sent("GET", "payment/transactions/account_transactions").Path);

            Phone.Tap("Trip invoice");
            See("DrarinoInvoiceTransactionDetailsPage", "Retry payment");
            Phone.Tap("Retry payment");
            // Retry payment on the invoice page must charge the card code named in the booking
            // details.
            Assert.Contains("\"CreditCardCode\":\"C-1\"", Sent("POST", "payment/credit_cards/charge_credit_card").Body);
        }

        [Fact]
        public void promotions_show_the_driver_invitation_code()
        {
            // The invitation code and one promo with a single amount. The list page must show the
            // promo's title, description and user code.
            Start(Driver, Answer("GET payment/booking_events/get_user_invitation_code", "SAM-2026"),
                Answer("GET payment/booking_events/get_user_promos", new[] { new { Id = 1, TitleEn = "Spring deal", DescriptionEn = "20% off your next trip", UserCode = "SPRING20", EndDate = "2027-01-31T00:00:00", Status = 1, PromoCodeTypeId = 3, AllAmounts = new[] { 20 } } }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PromotionsAndGiftsButton");

            See("DriverPromotionsAndGiftsPage");
            Sent("GET", "payment/booking_events/get_user_invitation_code");

            Phone.Tap("All promo codes");
            See("Spring deal", "20% off your next trip", "Code: SPRING20");
        }

        [Fact]
        public void the_browse_page_offers_get_approved_while_documents_are_missing()
        {
            // No replies are given, so the driver profile is empty. The browse page then offers
            // approval at 0%, and opening it must raise no alert.
            Start(Driver);
            See("Get approved title", "0%");

            Phone.Tap("Get approved title");

            Assert.DoesNotContain("!! alert", See("ImageAndEmailPage"));
        }

        [Fact]
        public void get_verified_lists_the_documents_to_send()
        {
            // A rejected national id carries its rejection reason. DateOfBirth is shown as given,
            // and the ISO expiry must show in day/month/year form.
            Start(Driver, Answer("GET identity/driver_profile", new { Image = new { Url = "https://img.example/sam.png" }, DateOfBirth = "15/03/1990", NationalId = new { VerificationStatus = 3, RejectionReason = "Blurry photo", DocumentType = 0, ExpiryDate = "2030-05-01T00:00:00" } }));
            See("Trips non caps");

            Phone.Link("https://dalberex.example/link?type=get-verified");

            Assert.DoesNotContain("!! alert", See("VerifyAccountPage", "Step 1 of 3", "Reason", "Blurry photo", "15/03/1990", "01/05/2030"));
            // No errors may be recorded while the verification page loads this profile.
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_passport_is_sent_with_the_picked_country_when_no_listed_country_matches_the_settings()
        {
            // The countries list holds only Egypt. The test's name says no listed country matches
            // the settings, so the country has to be picked by hand before saving.
            var egypt = new[] { new { Name = "Egypt", CountryCode = "EGY", DialCode = "+20" } };
            Start(Driver, Answer("GET identity/driver_profile", new { Image = new { Url = "https://img.example/sam.png" }, DateOfBirth = "15/03/1990", NationalId = new { VerificationStatus = 3, DocumentType = 1, NationalNumber = "A1234567", FrontImage = new { ImageCode = "P-1" }, ExpiryDate = "2030-05-01T00:00:00" } }),
                Answer("GET identity/countries/dial_codes", new { AllCountries = egypt, CommonCountries = egypt }));
            See("Trips non caps");

            Phone.Link("https://dalberex.example/link?type=get-verified");
            // The profile's DocumentType preselects Passport in the identity type picker.
            See("VerifyAccountPage", "picker IdentityTypePicker = \"Passport\"");
            Phone.Tap("IdentityTypePicker");
            Phone.Answer("Passport");

            // Saving stays disabled until a country has been picked.
            See("button \"Save and continue\" (disabled)");
            Phone.Tap("CountryButton");
            See("| Egypt");
            Phone.Tap("Egypt");
            Phone.Tap("Save and continue");

            // The chosen country's code, EGY, must be posted with the national id update.
            Assert.Contains("\"CountryCode\":\"EGY\"", Sent("POST", "identity/update_national_id").Body);
        }

        [Fact]
        public void a_promo_with_an_empty_amounts_list_shows_its_largest_amount_detail()
        {
            // AllAmounts is empty and AmountDetails holds 5 and 12. The card must fall back to the
            // largest detail amount and read "Get 12 EGP off".
            Start(Driver, Answer("GET payment/booking_events/get_user_invitation_code", "SAM-2026"),
                Answer("GET payment/booking_events/get_user_promos", new[] { new { Id = 1, TitleEn = "Spring deal", DescriptionEn = "Off your next trip", UserCode = "SPRING20", EndDate = "2027-01-31T00:00:00", Status = 1, PromoCodeTypeId = 1, AllAmounts = new int[0], AmountDetails = new[] { new { Amount = 5 }, new { Amount = 12 } } } }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PromotionsAndGiftsButton");
            Phone.Tap("All promo codes");

            See("Spring deal", "Get 12 EGP off", "Code: SPRING20");
        }

        [Fact]
        public void a_driver_redeems_a_promo_code_as_a_driver()
        {
            Start(Driver, Answer("GET payment/booking_events/get_user_invitation_code", "SAM-2026"),
                Answer("POST payment/booking_events/activate_user_promo_code", true));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PromotionsAndGiftsButton");
            Phone.Type("PromoCode", "EID");
            Phone.Tap("Redeem");

            See("Promo code successful");
            // Redeeming from the promotions page sends UserType 0, unlike the booking flow above.
            Assert.Contains("\"UserType\":0", Sent("POST", "payment/booking_events/activate_user_promo_code").Body);
        }

        [Fact]
        public void a_promo_of_an_unknown_type_still_lists_with_the_others()
        {
            // The first promo has type id 9. The test's name says that type is unknown; it must
            // still list, using its AllAmounts value 20, next to a second promo of a known type.
            Start(Driver, Answer("GET payment/booking_events/get_user_invitation_code", "SAM-2026"),
                Answer("GET payment/booking_events/get_user_promos", new[] { new { Id = 1, TitleEn = "Spring deal", UserCode = "SPRING20", EndDate = "2027-01-31T00:00:00", Status = 1, PromoCodeTypeId = 9, AllAmounts = new[] { 20 } }, new { Id = 2, TitleEn = "Summer deal", UserCode = "SUMMER30", EndDate = "2027-01-31T00:00:00", Status = 1, PromoCodeTypeId = 1, AllAmounts = new[] { 30 } } }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PromotionsAndGiftsButton");
            Phone.Tap("All promo codes");

            See("Spring deal", "Get 20 EGP off", "Summer deal", "Code: SUMMER30");
        }

        [Fact]
        public void a_saved_cash_preference_opens_on_cash()
        {
            // The preference value in this reply must tick Cash and leave Credit card unticked,
            // even with no cards.
            Start(Driver, Answer("GET payment/credit_cards/my_payment_methods", new { PreferredPaymentMethod = 4, Cards = new { Cards = new object[0] } }),
                Answer("GET identity/driver_profile", new { CriminalRecord = new { VerificationStatus = 0 } }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("PaymentMethodsButton");

            See("PreferredPaymentMethodPage", "checkbox _ = on\n  label \"Cash\"", "checkbox _ = off\n  label \"Credit card\"");
        }

        [Fact]
        public void the_trip_details_show_the_booking_times_beside_its_dates()
        {
            // Booking times 10:00 and 18:30 on different days. The page must show the book_to day
            // as a date and both times as separate fields.
            Start(Driver, Answer("GET vehicle/trip/driver_trip_details", new { trip_code = "T-7", owner_name = "Omar Owner", booking_code = "B-7" }),
                Answer("GET vehicle/booking/driver_booking_details", new { booking_code = "B-7", vehicle_summary = new { code = "V-7" }, booking_status = 1, book_from = "2026-12-20T10:00:00", book_to = "2026-12-22T18:30:00" }),
                Answer("GET payment/transactions/booking_invoices", new { }));
            See("Trips non caps");

            Push("BR-CNF-D", new { trip_code = "T-7" });
            Phone.Answer(Phone.Dialogs[0].Choices[0]);

            See("TripDetailsPage", "date _ = 2026-12-22", "time _ = 10:00:00", "time _ = 18:30:00");
        }

        [Fact]
        public void an_ongoing_trip_with_no_invoices_leaves_the_first_tab_working()
        {
            var trip = new { trip_code = "T-7", trip_status = 3, vehicle_rated = true, owner_rated = true, owner_name = "Omar Owner", vehicle_summary = new { code = "V-7" } };
            // Only the trips list is answered. The ongoing trip's invoice request gets no canned
            // reply.
            Start(Driver, Answer("POST vehicle/trip/driver_trips", new[] { trip }));
            See("Trips non caps");

            // The first tab asks for the ongoing trip's invoices when it loads.
            Sent("GET", "vehicle/trip/trip_invoices");

            See("Kia Rio");
            // After that request, the tab must still show the car list with no recorded errors.
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_car_without_images_opens_its_details()
        {
            // The details reply has no images object at all. Opening the car must still work
            // without errors.
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", owner_id = "u-2002" }));
            See("Trips non caps");

            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");

            See("BrowseVehicleDetailsPage");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_cart_whose_car_fails_to_load_shows_an_alert()
        {
            var item = new { Id = Guid.NewGuid(), Vehicle = new { vehicle_code = "V-7", images = new { } }, Invoice = new { } };
            // The car details request gets a raw reply with SuccessCode 500 and a message rather
            // than a normal body, so loading the cart's car fails on the app's side.
            Start(Driver, Answer("GET vehicle/booking-cart/current-transaction/items", new { code = "C-1", transaction = new { items = new[] { item } } }), ("GET vehicle/vehicle_details", new { SuccessCode = 500, Message = "Car unavailable" }));
            See("Trips non caps");

            Phone.Tap("Cart label");

            // The server's message must appear as an alert on the cart page, and no error may be
            // recorded.
            See("CartPage", "Car unavailable");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_retried_payment_that_leaves_the_invoice_unpaid_is_not_called_successful()
        {
            // The booking invoice has status 2 and number INV-1. The test's name says the invoice
            // stays unpaid, so a successful charge reply alone must not produce a success message.
            Start(Driver, Answer("POST vehicle/booking/driver_bookings", new[] { _booking }), Answer("POST vehicle/trip/driver_trips", new object[0]),
                Answer("GET vehicle/booking/driver_booking_details", new { booking_code = "B-7", vehicle_summary = new { code = "V-7" }, booking_status = 1, payment_method = 1, credit_card_code = "C-1", book_from = "2026-12-20T10:00:00", book_to = "2026-12-22T10:00:00" }),
                Answer("GET payment/credit_cards/my_payment_methods", new { PreferredPaymentMethod = 1, Cards = new { PreferredCardCode = "C-1", Cards = new[] { new { Code = "C-1", LastFourDigits = "1111" } } } }),
                Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { title = "Rental", total = 500, invoice_number = "INV-1", status = 2 } } }), ("POST payment/credit_cards/charge_credit_card", Ok));
            See("Trips non caps");
            Phone.Tap("Trips non caps");
            Phone.Tap("Omar Owner");
            See("BookingDetailsPage", "Rental");

            Phone.Tap("Retry payment");

            Assert.Contains("INV-1", Sent("POST", "payment/credit_cards/charge_credit_card").Body);
            // The booking page after the retry must not claim the payment succeeded.
            Assert.DoesNotContain("Payment successful", See("BookingDetailsPage", "Rental"));
        }

        [Fact]
        public void a_place_picked_after_a_reset_is_searched()
        {
            // Only the place endpoints and high seasons are answered. The car list and filter
            // requests rely on Start's defaults.
            Start(Driver, ("GET /maps/api/place/autocomplete/json", new { status = "OK", predictions = new[] { new { place_id = "P-1", description = "Cairo Tower, Zamalek", structured_formatting = new { main_text = "Cairo Tower" } } } }),
                ("GET /maps/api/place/details/json", new { status = "OK", result = new { formatted_address = "Cairo Tower", geometry = new { location = new { lat = 30.0459, lng = 31.2243 } }, address_components = new[] { new { long_name = "Cairo", types = new[] { "locality" } } } } }),
                Answer("GET vehicle/high_seasons", new object[0]));
            See("Kia Rio");
            Phone.Tap("Booking time label");

            // Reset clears the booking time and place before a place is searched, so the later
            // pick must still be sent.
            Phone.Tap("Reset");
            Phone.Type("Enter place", "Cairo Tower");
            See("Cairo Tower, Zamalek");
            Phone.Tap("Cairo Tower, Zamalek");

            // After the reset, the picked place's latitude 30.0459 must reach a filter request.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("30.0459"), 10000));
        }

        [Fact]
        public void a_pick_up_in_the_early_hours_of_the_owner_blocked_night_cannot_be_submitted()
        {
            // Local helper that opens a time popup and sets its view model's Time directly on the
            // main thread. PopupStack[0] is the popup just opened, since no other popup is open.
            // The helper then confirms the time.
            void PickTime(string button, int hour)
            {
                Phone.Tap(button);
                Phone.OnMain(() => ((Dalberex.Modules.Vehicle.ViewModels.Calendar.Popups.TripTimePickerPopupViewModel)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack[0].BindingContext).Time = TimeSpan.FromHours(hour));
                Phone.Tap("Confirm time");
            }

            // The owner blocks the night from 10 PM to 6 AM. The availability page must show that
            // range as a notice.
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { }, trip_preferences = new { BlockedStartTime = "10:00 PM", BlockedEndTime = "06:00 AM" } }), Answer("GET vehicle/high_seasons", new object[0]));
            See("Trips non caps");
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");
            Phone.Tap("BookCarButton");
            See("BookingAvailabilityPage", "No pick-up or drop-off from 10:00 PM to 06:00 AM");

            // A 3 AM pick-up falls inside the blocked night, across midnight. A 12 PM drop-off is
            // outside it.
            PickTime("StartTimeButton", 3);
            PickTime("EndTimeButton", 12);

            // Both buttons show the picked times in 12-hour form, and Continue is disabled because
            // of the blocked pick-up.
            See("button \"03:00 AM\"", "button \"12:00 PM\"", "button \"Continue\" (disabled)");
        }

        [Fact]
        public void a_car_whose_licence_has_run_out_still_opens_its_availability()
        {
            // The car's licence expiry is in the past. The availability page must still open with
            // the default one-day schedule; the matched text keeps its double space.
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", images = new { }, license = new { ExpiryDate = "2020-01-01" } }), Answer("GET vehicle/high_seasons", new object[0]));
            See("Trips non caps");
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");

            Phone.Tap("BookCarButton");

            See("BookingAvailabilityPage", "Scheduled for  1 day");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_make_taken_out_of_the_filters_takes_only_its_own_models_with_it()
        {
            // Makes M-1 and M-2 have models; Fiat has none. Rio and Picanto belong to Kia and
            // Elantra to Hyundai, so each model knows its make through MakeCode.
            Start(Driver, Answer("POST vehicle/filter", new { Vehicles = new object[0], TotalCount = 0 }), Answer("GET vehicle/high_seasons", new object[0]),
                Answer("GET vehicle/makes", new[] { new { Id = 1, MakeCode = "M-1", Name = "Kia" }, new { Id = 2, MakeCode = "M-2", Name = "Hyundai" }, new { Id = 3, MakeCode = "M-3", Name = "Fiat" } }),
                Answer("GET identity/cities_with_areas_details", new object[0]), Answer("GET vehicle/vehicle_types/iconed", new object[0]),
                Answer("POST vehicle/all_models", new[] { new { ModelCode = "R-1", MakeCode = "M-1", ModelName = "Rio" }, new { ModelCode = "P-1", MakeCode = "M-1", ModelName = "Picanto" }, new { ModelCode = "E-1", MakeCode = "M-2", ModelName = "Elantra" } }));
            See("BrowseVehicleListPage");
            Phone.Tap("Filters button text");
            Phone.Tap("Car details");
            Phone.Tap("All makes");
            Phone.Tap("Kia");
            Phone.Tap("Hyundai");
            Phone.Tap("Apply upper header");
            Phone.Tap("All models");
            Phone.Tap("Rio");
            Phone.Tap("Elantra");
            Phone.Tap("Apply upper header");

            // The makes button is labelled with the chosen makes joined by a comma. Untapping Kia
            // removes that make.
            Phone.Tap("Kia, Hyundai");
            Phone.Tap("Kia");
            Phone.Tap("Apply upper header");

            // Removing Kia keeps Hyundai and must drop only Kia's model Rio, leaving Elantra
            // chosen.
            See("button \"Hyundai\"", "button \"Elantra\"");
            Phone.Tap("Apply upper header");
            // After a final apply, the filter must send only Elantra's code, E-1, as model_codes.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("\"model_codes\":[\"E-1\"]"), 10000));
        }
    }
}
