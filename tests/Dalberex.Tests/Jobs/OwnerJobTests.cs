/*
 * End-to-end checks of the car owner's screens, driven through a scripted phone against canned
 * server replies. Each test passes its replies to Start, paired with a method and path, and waits
 * for the start screen ("Earnings caps"). It then reaches a page by a tap, a deep link or a push,
 * acts on it, and checks both what is shown and what the app sent (through Sent or
 * Server.Requests). Tests that open a car from a push reuse one shared vehicle record; the others
 * build their own.
 */
using System;
using System.Threading;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so these tests never run in
    /// parallel with other tests in the same jobs collection.
    /// </summary>
    [Collection(JobsCollection.Name)]
    public sealed class OwnerJobTests : JobTest
    {
        /// <summary>
        /// Shared car listing for tests that open the car from a push and then edit it. It carries
        /// the schedule, license and inspection members that those pages read, while price,
        /// features and extra details stay empty.
        /// </summary>
        private static readonly object _vehicle = new { vehicle_code = "V-9", make = new { Name = "Kia" }, model = new { Name = "Rio" }, manufacture_year = 2022, trip_preferences = new { }, schedule = new { }, license = new { VerificationStatus = 3 }, auto_care_inspection = new { } };

        [Fact]
        public void listing_a_car_goes_from_its_make_through_the_expected_revenue_to_the_photos()
        {
            // Replies cover the listing wizard in order: makes, years and odometer ranges fill the
            // pickers, models filters by make code, add_vehicle_details returns the new car code,
            // and recommended_price feeds the revenue step.
            Start(Owner, Answer("GET vehicle/makes", new[] { new { MakeCode = "M-1", Name = "Kia" } }), Answer("GET vehicle/years", new[] { "2022" }), Answer("GET vehicle/specs", new { OdometerRanges = new[] { "0-10000" } }),
                Answer("GET vehicle/models", new[] { new { MakeCode = "M-1", Models = new[] { new { ModelCode = "R-1", Name = "Rio", EligibleFromYear = 2015, ManufactureToYear = 2025 } } } }),
                Answer("POST vehicle/add_vehicle_details", "V-9"), Answer("GET vehicle/recommended_price", new { TotalAverageDailyRate = 100 }));
            See("Earnings caps");

            // The list-car deep link opens the wizard without going through any tab.
            Phone.Link("https://dalberex.example/link?type=list-car");
            See("AddVehicleInfoPage");
            Phone.Tap("Make");
            Phone.Answer("Kia");
            Phone.Tap("Model");
            Phone.Answer("Rio");
            Phone.Tap("Year");
            Phone.Answer("2022");
            Phone.Type("Cc", "1600");
            Phone.Tap("Range");
            Phone.Answer("0-10000");
            Phone.Tap("Next");

            // The page shows 18,000 from a returned average daily rate of 100, so the rate is
            // scaled before display. The request path must carry the model code R-1 chosen from
            // the Rio picker entry, not the model name.
            See("AddVehicleExpectedRevenuePage", "EGP 18,000");
            Assert.Contains("R-1", Sent("GET", "vehicle/recommended_price").Path);
            Phone.Tap("Continue");
            See("AddVehicleImagesPage");
        }

        [Fact]
        public void the_cars_tab_lists_the_owner_vehicles_with_their_price_and_opens_their_features()
        {
            // The car has no bookings or reviews and a daily rate of 450. Its only feature is
            // referenced by code F-1, which the details page must resolve to a name through the
            // specs reply.
            var vehicle = new { vehicle_code = "V-9", make = new { Name = "Kia" }, model = new { Name = "Rio" }, manufacture_year = 2022, trip_preferences = new { DailyRate = 450 }, features = new[] { new { FeatureCode = "F-1" } } };
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { vehicle }), Answer("GET vehicle/specs", new { FeatureGroups = new[] { new { Features = new[] { new { FeatureCode = "F-1", Name = "Bluetooth" } } } } }));

            See("Earnings caps", "VehicleListPage");
            Sent("GET", "vehicle/my_vehicles");
            // The whole row text is checked, so any change in the order of name, year, counts,
            // price or the "Per day" suffix breaks this test.
            See("Kia Rio 2022 | 0 Bookings - 0 Reviews | EGP 450 | Per day");
            Phone.Tap("Rio");
            See("VehicleDetailsPage", "Bluetooth");
        }

        [Fact]
        public void a_rejected_own_policy_is_sent_again_from_the_insurance_step_once_it_has_a_provider()
        {
            // The existing insurance document supplies a provider and an image code, which must be
            // sent back again. The two delivery examples give distances of 10 and 40 with fees of
            // 50 and 150. The two packages are a standard cover at 65% and the owner's own policy
            // at 80%.
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                Answer("GET vehicle/get_insurance_document", new { ProviderName = "Misr Insurance", ExpiryDate = "2026-01-01", VerificationStatus = 3, Image = new { ImageCode = "I-1" } }), ("PUT vehicle/add_vehicle_insurance", Ok),
                Answer("GET vehicle/distance_earnings_example", new[] { new { DeliveryDistance = 10, DeliveryFeess = 50 }, new { DeliveryDistance = 40, DeliveryFeess = 150 } }),
                Answer("GET vehicle/insurance_packages", new[] { new { Name = "Dalberex cover", PercentageOfRentalRevenue = 65, DailyRate = 90 }, new { Name = "Your own policy", PercentageOfRentalRevenue = 80, DailyRate = 0 } }));
            See("Earnings caps");
            // The CAR-ACT push carries only the car code; answering "Check" opens that car.
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("Car delivery");
            // The delivery page names the largest example distance (40) with its fee (150). The
            // test checks this before going back so that the later delivery check follows a saved
            // insurance.
            See("VehicleDeliveryPage", "Up to 40 km | 150");
            Phone.Back();
            Phone.Tap("Vehicle insurance");

            See("Dalberex cover", "Earn 65% of the rental revenue", "EGP 90");
            Phone.Tap("Your own policy");
            Phone.Tap("Continue");
            See("AddInsurancePolicyPage", "Misr Insurance");
            Phone.Tap("Select date");
            // Clearing the provider name must block the update. The assert right after checks that
            // no insurance PUT was sent at all, not only that a message appeared.
            Phone.Type("InsuranceProviderEntry", "");
            Phone.Tap("Update vehicle insurance");
            See("Insurance provider is required");
            Assert.DoesNotContain(Server.Requests, r => r.Path.EndsWith("add_vehicle_insurance"));

            Phone.Type("InsuranceProviderEntry", "Misr Insurance");
            Phone.Tap("Update vehicle insurance");

            // The second try must send a non-standard insurance with the image code I-1 kept from
            // the fetched document, since no new image is picked.
            var sent = Sent("PUT", "vehicle/add_vehicle_insurance").Body;
            Assert.Contains("\"IsStandardInsurance\":false", sent);
            Assert.Contains("I-1", sent);

            Phone.Answer("OK");
            Phone.Tap("Car delivery");
            // Turning delivery on shows each example distance in km and a per-km rate, derived
            // from the same two examples.
            Phone.Type("IsDeliveryEnabled", "on");
            See("10 Kms", "40 Kms", "20 per km");
        }

        [Fact]
        public void saving_a_car_calendar_unchanged_keeps_its_unavailable_days_out_of_the_periods()
        {
            // Dates are written without a zone, so they read back as local times relative to
            // today's midnight.
            string Day(int days) => System.DateTime.Today.AddDays(days).ToString("yyyy-MM-ddTHH:mm:ss");
            // The custom periods are days 5 to 7 and days 15 to 16 from today, leaving days 8 to
            // 14 outside both.
            var schedule = new { ScheduleType = 3, CustomSchedulePeriods = new[] { new { FromDate = Day(5), ToDate = Day(7) }, new { FromDate = Day(15), ToDate = Day(16) } } };
            var vehicle = new { vehicle_code = "V-9", make = new { Name = "Kia" }, model = new { Name = "Rio" }, manufacture_year = 2022, trip_preferences = new { }, schedule, license = new { VerificationStatus = 3 }, auto_care_inspection = new { } };
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Schedule = schedule }), ("POST vehicle/update_schedule", Ok));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            See("VehicleDetailsPage");

            Phone.Tap("Edit");
            Phone.Tap("Availability");
            See("OwnerCalendarAvailabilityPage");
            Assert.Contains("V-9", Sent("GET", "vehicle/vehicle_details").Path);
            // Moving one month ahead checks that the header follows, in the current culture's
            // month name and year. Saving from there must still send the original periods.
            Phone.Tap("arrow_right_red_3");
            See(DateTime.Today.AddMonths(1).ToString("MMMM yyyy"));
            Phone.Tap("Save changes");

            // After saving unchanged, the first period starts exactly at today's midnight and ends
            // on day 7. Its end is compared by date only, because it may carry a time of day. The
            // second period still starts on day 15, so days 8 to 14 stay out of every period.
            var periods = Newtonsoft.Json.Linq.JObject.Parse(Sent("POST", "vehicle/update_schedule").Body)["CustomSchedulePeriods"];
            Assert.Equal(System.DateTime.Today, (System.DateTime)periods[0]["FromDate"]);
            Assert.Equal(System.DateTime.Today.AddDays(7), ((System.DateTime)periods[0]["ToDate"]).Date);
            Assert.Equal(System.DateTime.Today.AddDays(15), (System.DateTime)periods[1]["FromDate"]);
        }

        [Fact]
        public void the_owner_accepts_a_booking_request()
        {
            // A pending request (status 0) with an owner total of 900, reused both as a list entry
            // and as the details reply so that both screens show the same booking.
            var request = new { booking_code = "B-9", driver_name = "Nour Driver", booking_status = 0, owner_total_amount = 900, book_from = "2027-01-10T10:30:00", book_to = "2027-01-12T10:30:00", vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" } };
            Start(Owner, Answer("POST vehicle/booking/owner_bookings", new[] { request }), Answer("GET vehicle/booking/owner_booking_details", request), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }), ("POST vehicle/booking/accept_booking", Ok));
            See("Earnings caps");
            Phone.Tap("Trip caps");
            Phone.Tap("Nour Driver");
            // Dates are shown as weekday, day/month and 12-hour time, and the owner amount is
            // shown with the currency prefix.
            See("OwnerBookingDetailsPage", "Kia Rio", "Sunday 10/01 10:30 AM", "Tuesday 12/01 10:30 AM", "EGP 900");

            Phone.Tap("ConfirmBookingButton");
            // Accepting may or may not ask for confirmation. If a dialog is shown, its first
            // choice is taken so the flow continues either way.
            if (Phone.Dialogs.Count > 0)
            {
                Phone.Answer(Phone.Dialogs[0].Choices[0]);
            }

            Assert.Contains("B-9", Sent("POST", "vehicle/booking/accept_booking").Body);
            See("AcceptRequestSuccessfulPage");
            // The success page repeats the start as a short weekday-day-month label and a separate
            // time label.
            See("label \"Sun 10 Jan\"", "label \"10:30 AM\"");
        }

        [Fact]
        public void the_booking_invoice_shows_and_explains_its_lines()
        {
            // The invoice reply has one group with one line whose description is shown only on
            // demand.
            Start(Owner, Answer("GET vehicle/booking/owner_booking_details", new { booking_code = "B-9", driver_name = "Nour Driver", vehicle_summary = new { code = "V-9" } }), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }),
                Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { title = "Rental", lines = new[] { new { title = "Three days", description = "Daily rate times days", net_total = 900 } }, total = 900 } } }));
            See("Earnings caps");
            // A BK-SNT push with a booking code opens that booking's details after "Check".
            Push("BK-SNT", new { booking_code = "B-9" });
            Phone.Answer("Check");
            See("OwnerBookingDetailsPage");

            Phone.Tap("Invoice");
            Phone.Tap("Three days");

            Assert.Contains("B-9", Sent("GET", "payment/transactions/booking_invoices").Path);
            // Tapping an invoice line shows its description as the message of a dialog, and the
            // invoice was fetched by the booking's code.
            Assert.Equal("Daily rate times days", Phone.Dialogs[0].Message);
        }

        [Fact]
        public void the_owner_opens_a_trip_from_the_trips_tab_and_reviews_its_invoice_and_inspections()
        {
            // The trip details reply links the trip to booking B-9 and carries one start
            // inspection with a described scratch. The invoice is requested by that booking code,
            // not by the trip code. The plate comes from the vehicle details reply.
            Start(Owner, Answer("POST vehicle/trip/owner_trips", new[] { new { trip_code = "T-9", driver_name = "Nour Driver", trip_from = "2026-03-10T10:00:00", vehicle_summary = new { code = "V-9" } } }),
                Answer("GET vehicle/trip/owner_trip_details", new { trip_code = "T-9", booking_code = "B-9", trip_from = "2026-03-10T10:00:00", vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" }, inspection_trials_count = 1, inspections_at_start = new[] { new { VehicleView = 1, Description = "Scratch on the door" } } }),
                Answer("GET vehicle/booking/owner_booking_details", new { booking_code = "B-9" }), Answer("GET identity/driver_profile", new { FirstName = "Nour", LastName = "Driver", RegistrationDate = "2025-01-01" }), Answer("GET vehicle/vehicle_details", new { Images = new { profile_image = new { } }, License = new { PlateNumber = "ABC 123" } }),
                Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { title = "Rental", lines = new[] { new { title = "Three days", net_total = 900 } }, total = 900 } } }));
            See("Earnings caps");
            Phone.Tap("Trip caps");
            Phone.Tap("Trips");
            Phone.Tap("Nour Driver");

            // The page combines the trip list, trip details, driver profile and vehicle details:
            // name, model, plate and the formatted trip start.
            See("OwnerTripDetailsPage", "Nour Driver", "Kia Rio", "ABC 123", "Tuesday 10/03 10:00 AM");
            Assert.Contains("T-9", Sent("GET", "vehicle/trip/owner_trip_details").Path);
            Phone.Tap("Invoice");
            See("Three days");
            Assert.Contains("B-9", Sent("GET", "payment/transactions/booking_invoices").Path);

            // The inspection page lists the start inspections from the trip details reply.
            Phone.Tap("Check inspection");
            See("OwnerStartTripPage", "Scratch on the door");
        }

        [Fact]
        public void the_earnings_tab_shows_the_next_goal_and_the_tiers_show_the_owner_tier_card()
        {
            // One car has earned 85,000 against a market value of 1,250,000. The owner profile
            // gives tier 0.
            Start(Owner, Answer("GET vehicle/get_vehicles_depreciation", new[] { new { TotalEarning = 85000, MarketValue = 1250000, VehicleSummary = new { make_and_model = "Kia Rio" } } }),
                Answer("GET identity/owner_profile", new { Email = "sam@example.com", CurrentTier = 0 }));
            See("Earnings caps");

            Phone.Tap("Earnings caps");

            // The goal shown, 125,000, is a tenth of the 1,250,000 market value. The following
            // assert checks that no percentage appears anywhere on the page.
            See("OwnerIncentivePage", "Your current goal: EGP 125,000");
            Sent("GET", "vehicle/get_vehicles_depreciation");
            Assert.DoesNotContain("%", Phone.Screen());

            Phone.Tap("Tiers");
            See("IncentiveHelpPage");
            // The carousel is read on the main thread, because its current card is a UI element.
            // The first card's background must equal the given colour for tier 0.
            var card = Phone.OnMain(() => ((CarouselView.FormsPlugin.Abstractions.CarouselViewControl)Phone.CurrentPage.FindByName("TiersCarousel")).Content);
            Assert.Equal(Xamarin.Forms.Color.FromHex("#F1CAA3"), card.BackgroundColor);
            // Swiping the carousel to position 3 brings up the gold membership card.
            Phone.Swipe("TiersCarousel", 3);
            See("Gold membership");
        }

        [Fact]
        public void editing_a_car_whose_model_is_still_made_keeps_its_year()
        {
            // Unlike the shared listing, the make and model here carry codes, so the edit page can
            // match them against the makes and models replies.
            var vehicle = new { vehicle_code = "V-9", make = new { MakeCode = "M-1", Name = "Kia" }, model = new { ModelCode = "R-1", Name = "Rio" }, manufacture_year = 2022, trip_preferences = new { }, schedule = new { }, license = new { VerificationStatus = 3 }, auto_care_inspection = new { } };
            // The years reply offers 2010 and 2022, and the model is eligible from 2015 with no
            // end year given.
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { vehicle }), Answer("GET vehicle/specs", new { OdometerRanges = new[] { "0-10000" }, Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                Answer("GET vehicle/makes", new[] { new { MakeCode = "M-1", Name = "Kia" } }), Answer("GET vehicle/years", new[] { "2010", "2022" }),
                Answer("GET vehicle/models", new[] { new { MakeCode = "M-1", Models = new[] { new { ModelCode = "R-1", Name = "Rio", EligibleFromYear = 2015 } } } }));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("CarDetailsButton");

            // The year picker keeps the saved 2022. Opening it lists only 2022 and Cancel, because
            // 2010 is before the eligible year.
            See("AddVehicleInfoPage", "picker _ = \"2022\" (\"Year\")");
            Assert.Contains("[2022] [Cancel]", Phone.Tap("Year"));
        }

        [Fact]
        public void car_details_the_server_does_not_save_are_not_reported_saved()
        {
            var vehicle = new { vehicle_code = "V-9", make = new { MakeCode = "M-1", Name = "Kia" }, model = new { ModelCode = "R-1", Name = "Rio" }, manufacture_year = 2022, cc = 1600, trip_preferences = new { }, schedule = new { }, license = new { VerificationStatus = 3 }, auto_care_inspection = new { } };
            // POST vehicle/edit replies false, meaning the server did not save the change.
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { vehicle }), Answer("GET vehicle/specs", new { OdometerRanges = new[] { "0-10000" }, Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                Answer("GET vehicle/makes", new[] { new { MakeCode = "M-1", Name = "Kia" } }), Answer("GET vehicle/years", new[] { "2022" }),
                Answer("GET vehicle/models", new[] { new { MakeCode = "M-1", Models = new[] { new { ModelCode = "R-1", Name = "Rio", EligibleFromYear = 2015 } } } }), Answer("POST vehicle/edit", false));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("CarDetailsButton");
            See("AddVehicleInfoPage");
            Phone.Tap("Range");
            Phone.Answer("0-10000");

            Phone.Tap("Save changes");

            // The edit is still sent with the car code, but a false reply must not produce a
            // success dialog or leave the page.
            Assert.Contains("V-9", Sent("POST", "vehicle/edit").Body);
            Assert.Empty(Phone.Dialogs);
            See("AddVehicleInfoPage");
        }

        [Fact]
        public void car_features_the_server_does_not_save_are_not_reported_saved()
        {
            // The features PUT replies null, which the page must not treat as a successful save.
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                Answer("PUT vehicle/add_vehicle_features", null));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("Description");
            See("AddVehicleSpecsPage");
            Phone.Type("TextEditor", "Clean and quiet");

            Phone.Tap("Update");

            // The typed description is sent, yet with a null reply no dialog appears and the specs
            // page stays open.
            Assert.Contains("Clean and quiet", Sent("PUT", "vehicle/add_vehicle_features").Body);
            Assert.Empty(Phone.Dialogs);
            See("AddVehicleSpecsPage");
        }

        [Fact]
        public void a_declined_request_opens_the_calendar_even_when_its_car_details_are_empty()
        {
            var request = new { booking_code = "B-9", driver_name = "Nour Driver", booking_status = 0, book_from = "2027-01-10T10:30:00", book_to = "2027-01-12T10:30:00", vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" } };
            // Vehicle details reply null, so the calendar must open with no car data behind it.
            Start(Owner, Answer("POST vehicle/booking/owner_bookings", new[] { request }), Answer("GET vehicle/booking/owner_booking_details", request), Answer("GET vehicle/vehicle_details", null),
                Answer("GET vehicle/booking/booking_rejection_reasons", new[] { new { Code = "BRR-1234", Reason = "The car is not available" } }), ("POST vehicle/update_schedule", Ok));
            See("Earnings caps");
            Phone.Tap("Trip caps");
            Phone.Tap("Nour Driver");
            See("OwnerBookingDetailsPage");
            Phone.Tap("Reject booking");
            See("RejectionReasonPage");
            Phone.Tap("The car is not available");
            Phone.Tap("Reject");
            // After rejecting with the chosen reason, the owner can go straight to the car's
            // availability.
            Phone.Tap("Change availability");
            See("OwnerCalendarAvailabilityPage");
            // No dialog means the empty car details neither failed nor were reported as a failure.
            Assert.Empty(Phone.Dialogs);

            Phone.Tap("Update");

            // Saving from that calendar sends a schedule of type 3, the same type the
            // custom-period test uses.
            Assert.Contains("\"ScheduleType\":3", Sent("POST", "vehicle/update_schedule").Body);
        }

        [Fact]
        public void a_trip_opened_from_its_push_is_cancelled_by_its_code()
        {
            // The driver profile carries only a registration date and the vehicle details only an
            // empty image, so the page has to open with that little data.
            Start(Owner, Answer("GET vehicle/trip/owner_trip_details", new { trip_code = "T-9", booking_code = "B-9", vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" } }),
                Answer("GET vehicle/booking/owner_booking_details", new { booking_code = "B-9" }), Answer("GET identity/driver_profile", new { RegistrationDate = "2025-01-01" }),
                Answer("GET vehicle/vehicle_details", new { Images = new { profile_image = new { } } }), ("POST vehicle/trip/cancel_trip", Ok));
            See("Earnings caps");
            // A BR-CNF-O push carries a trip code, and "View trip" opens that trip's details.
            Push("BR-CNF-O", new { trip_code = "T-9" });
            Phone.Answer("View trip");
            See("OwnerTripDetailsPage", "Kia Rio");

            Phone.Tap("Cancel trip");

            // The cancel body names the trip with a camel-case tripCode key taken from the pushed
            // code.
            Assert.Contains("\"tripCode\":\"T-9\"", Sent("POST", "vehicle/trip/cancel_trip").Body);
        }

        [Fact]
        public void more_cancelled_requests_load_after_all_those_fetched_even_when_some_show_as_completed_trips()
        {
            // Five trips T-0 to T-4 and ten cancelled requests (status 5) B-0 to B-9. Each request
            // points to trip T-i, so only the first five requests have a trip among those fetched.
            var trips = new object[5];
            var requests = new object[10];
            for (var i = 0; i < 10; i++)
            {
                if (i < 5)
                {
                    trips[i] = new { trip_code = "T-" + i, driver_name = "Trip driver " + i, vehicle_summary = new { code = "V-9" } };
                }

                requests[i] = new { booking_code = "B-" + i, booking_status = 5, driver_name = "Request driver " + i, trip_summary = new { trip_code = "T-" + i }, vehicle_summary = new { code = "V-9" } };
            }

            Start(Owner, Answer("POST vehicle/trip/owner_trips", trips), Answer("POST vehicle/booking/owner_bookings", requests));
            See("Earnings caps");
            Phone.Tap("More caps");
            Phone.Tap("Trips non caps");
            See("OwnerTripHistoryPage", "Trip driver 4");
            Phone.Tap("Cancelled");
            // Requests 0 to 4 belong to fetched trips and are not listed under Cancelled, while
            // request 5 onward are.
            Assert.DoesNotContain("Request driver 4", See("Request driver 5"));

            Phone.Tap("Load more");

            // Loading more must continue after all ten fetched requests (PageNumber 10), not after
            // the five shown. The request is polled for up to 10,000 ms because loading runs in
            // the background.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/booking/owner_bookings").Body.Contains("\"PageNumber\":10"), 10000));
        }

        [Fact]
        public void a_model_still_in_production_offers_every_year_from_its_first_eligible_one()
        {
            // Years 2014 and 2022 are offered, and the model is eligible from 2015 with no end
            // year.
            Start(Owner, Answer("GET vehicle/makes", new[] { new { MakeCode = "M-1", Name = "Kia" } }), Answer("GET vehicle/years", new[] { "2014", "2022" }), Answer("GET vehicle/specs", new { OdometerRanges = new[] { "0-10000" } }),
                Answer("GET vehicle/models", new[] { new { MakeCode = "M-1", Models = new[] { new { ModelCode = "R-1", Name = "Rio", EligibleFromYear = 2015 } } } }));
            See("Earnings caps");
            Phone.Link("https://dalberex.example/link?type=list-car");
            See("AddVehicleInfoPage");
            Phone.Tap("Make");
            Phone.Answer("Kia");
            Phone.Tap("Model");
            Phone.Answer("Rio");

            Phone.Tap("Year");

            // The year picker keeps 2022 and drops 2014, which is earlier than the first eligible
            // year.
            Assert.Contains("2022", Phone.Dialogs[0].Choices);
            Assert.DoesNotContain("2014", Phone.Dialogs[0].Choices);
        }

        [Fact]
        public void a_pickup_only_delivery_is_named_alone_and_a_forced_cancel_the_server_refuses_is_not_reported_done()
        {
            // The request has only a pick-up address and no drop-off, so the delivery label must
            // name the pickup alone.
            var request = new { booking_code = "B-9", driver_name = "Nour Driver", booking_status = 0, book_from = "2027-01-10T10:30:00", book_to = "2027-01-12T10:30:00", vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" }, pick_up = new { AddressDetails = "Zamalek" } };
            // The cancel reply refuses (Cancelled false) and carries a warning, and it stays the
            // same on every call.
            Start(Owner, Answer("POST vehicle/booking/owner_bookings", new[] { request }), Answer("GET vehicle/booking/owner_booking_details", request), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }),
                Answer("POST vehicle/booking/cancel_booking", new { Cancelled = false, WarningMessage = "A late cancellation is charged" }));
            See("Earnings caps");
            Phone.Tap("Trip caps");
            Phone.Tap("Nour Driver");
            See("OwnerBookingDetailsPage", "label \"Owner delivery during pickup\"");

            Phone.Tap("CancelRequestButton");
            // The first confirmation sends a normal cancel. The refusal shows its warning, and
            // confirming again sends a forced cancel.
            Phone.Answer("Cancel booking alert");
            See("A late cancellation is charged");
            Phone.Answer("Cancel booking alert");

            // The last cancel sent carries ForceCancellation true. Since that reply also refuses,
            // no dialog appears and the details page stays with the booking.
            Assert.Contains("\"ForceCancellation\":true", Sent("POST", "vehicle/booking/cancel_booking").Body);
            Assert.Empty(Phone.Dialogs);
            See("OwnerBookingDetailsPage", "Nour Driver");
        }

        [Fact]
        public void a_pushed_extension_request_is_read_from_the_extension_details()
        {
            // The record is keyed by extended_booking_code rather than booking_code.
            var extension = new { extended_booking_code = "EXB-9", driver_name = "Nour Driver", booking_status = 0, vehicle_summary = new { code = "V-9", make_and_model = "Kia Rio" } };
            Start(Owner, Answer("GET vehicle/booking/owner_extended_booking_details", extension), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }));
            See("Earnings caps");

            // The extension code arrives under the same BK-SNT push as plain bookings. The test
            // expects the extended details endpoint to be read with that code.
            Push("BK-SNT", new { booking_code = "EXB-9" });
            Phone.Answer("Check");

            See("OwnerBookingDetailsPage", "Nour Driver", "Kia Rio");
            Assert.Contains("EXB-9", Sent("GET", "vehicle/booking/owner_extended_booking_details").Path);
        }

        [Fact]
        public void a_single_chosen_service_centre_is_saved_for_the_car()
        {
            // Two centres are offered and the car has none saved yet (an empty list), so every
            // radio button starts off.
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                ("PUT vehicle/add_vehicle_insurance", Ok), Answer("GET vehicle/insurance_packages", new[] { new { Name = "Dalberex cover", PercentageOfRentalRevenue = 65, DailyRate = 90 } }),
                Answer("GET vehicle/trip/accident/service_centers", new[] { new { ServiceCenterCode = "SC-1", Name = "Kia Abbas", Type = 1 }, new { ServiceCenterCode = "SC-2", Name = "Kia Nasr", Type = 1 } }),
                Answer("GET vehicle/trip/accident/get_vehicle_service_centers", new object[0]), ("POST vehicle/trip/accident/update_vehicle_service_centers", Ok));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("Vehicle insurance");
            See("Dalberex cover");
            Phone.Tap("Continue");
            Phone.Tap("ChooseServiceCenterLocationsButton");
            See("RepairLocationsPage", "Kia Abbas", "Kia Nasr");

            // Tapping the first unchecked radio image selects the first centre only. The body sent
            // must then list just SC-1 under serviceCentersCodes.
            Phone.Tap("radio_button_off.png");
            Phone.Tap("Update");

            Assert.Contains("\"serviceCentersCodes\":[\"SC-1\"]", Sent("POST", "vehicle/trip/accident/update_vehicle_service_centers").Body);
        }
    }
}
