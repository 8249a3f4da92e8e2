/*
 * End-to-end scenarios for screens reached after sign-in: the profile page, a car's details and
 * ratings, the inbox, push alerts, search and promo links, the help centre, trip complaints, the
 * terms and the how-it-works page. Each test starts as a stored driver and seeds the backend
 * answers its screens need. It then navigates with taps, typing and links, and checks both the
 * visible text and the request bodies the app sent. The tests belong to the Jobs collection, so
 * they run serially with the entry tests against the shared backend.
 */
using System;
using System.Threading;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    [Collection(JobsCollection.Name)]
    public sealed class SharedJobTests : JobTest
    {
        [Fact]
        public void the_profile_page_shows_the_server_profile()
        {
            Start(Driver);
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("ProfileInformationButton");

            // The page must show the email and a driver profile request must have been sent.
            See("DriverProfilePage", "sam@example.com");
            Sent("GET", "identity/driver_profile");

            Phone.Tap("Add text");
            Phone.Tap("ProfessionStatusPicker");
            Phone.Answer("Unemployed");
            Phone.Tap("Submit");
            // Choosing Unemployed must be sent as ProfessionStatus 2, and the page must then show
            // the new value.
            Assert.Contains("\"ProfessionStatus\":2", Sent("POST", "identity/set_extra_info").Body);
            See("DriverProfilePage", "Unemployed");
        }

        [Fact]
        public void a_car_and_its_owner_reviews_come_from_the_server()
        {
            // Seeds the car with owner u-2002, one vehicle rating text, the owner's name, an empty
            // vehicle list and one owner rating entry; images is an empty object.
            Start(Driver, Answer("GET vehicle/vehicle_details", new { vehicle_code = "V-7", owner_id = "u-2002", images = new { } }), Answer("POST vehicle/vehicle_ratings_and_reviews", new { Reviews = new[] { new { Review = "Lovely ride" } } }),
                Answer("GET identity/owner_profile", new { FirstName = "Omar", LastName = "Owner" }), Answer("GET vehicle/user_vehicles", new object[0]),
                Answer("POST identity/reviewee_ratings_and_reviews", new { Count = 1, RatingsAndReviews = new[] { new { Code = "R-1", ReviewerName = "Dina", Rate = 4, RatingDate = "12/01/2026", Review = "Kind owner" } } }));
            See("Trips non caps");
            // A view-car link carrying the vehicle code opens the details page directly.
            Phone.Link("https://dalberex.example/link?type=view-car&VehicleCode=V-7");
            See("BrowseVehicleDetailsPage");

            Phone.Tap("OpenReviewsButton");

            See("VehicleReviewsPage");
            Assert.Contains("V-7", Sent("POST", "vehicle/vehicle_ratings_and_reviews").Body);

            // After going back, the owner page shows a zero count; tapping it loads the seeded
            // entry, which raises the count to one and shows the reviewer, date and text.
            Phone.Back();
            Phone.Tap("OpenOwnerProfileButton");
            Phone.Tap("0 reviews Reviews");
            See("OwnerProfilePage", "1 reviews Reviews", "Dina", "12/01/2026", "Kind owner");
        }

        [Fact]
        public void the_inbox_lists_the_user_notifications()
        {
            // One seeded notification whose title must appear in the inbox.
            Start(Driver, Answer("GET messaging/notifications", new[] { new { Code = "N-1", Type = "CAR-REACT", Title = "Welcome aboard", Body = "Your account is ready" } }));
            See("Trips non caps");

            Phone.Tap("Inbox non caps");

            See("InboxPage", "Welcome aboard");
            Sent("GET", "messaging/notifications");
        }

        [Fact]
        public void a_push_shows_an_alert_and_is_marked_received()
        {
            Start(Driver);
            See("Trips non caps");

            // Push titles are "News " plus the type, so the alert text here is News CAR-REACT;
            // dismissing it must report the message status to the server.
            Push("CAR-REACT", new { });

            See("News CAR-REACT");
            Phone.Answer("Dismiss");
            Sent("POST", "messaging/update_message_status");
        }

        [Fact]
        public void a_search_link_applies_its_search_and_a_promo_link_opens_the_promotions_for_a_signed_in_driver()
        {
            Start(Driver, Answer("GET payment/booking_events/get_user_invitation_code", "SAM-2026"));
            See("Trips non caps");

            // Both search parameters are JSON values escaped for the query string; the page must
            // show the city and the start date taken from them.
            var search = "gps_area=" + Uri.EscapeDataString("{\"Center\":{\"Lat\":30.05,\"Lon\":31.24},\"City\":\"Zamalek\"}")
                + "&booking_dates=" + Uri.EscapeDataString("{\"StartDate\":\"2026-12-20T10:00:00\",\"EndDate\":\"2026-12-22T10:00:00\"}");
            Phone.Link("https://dalberex.example/link?type=search&transmission_type=1&" + search);
            See("Zamalek", "Sun 20 Dec");
            // Sent returns the latest filter request, so this keeps asking for up to ten seconds
            // until that request carries transmission_type 1; each Sent call may itself wait up to
            // ten seconds.
            Assert.True(SpinWait.SpinUntil(() => Sent("POST", "vehicle/filter").Body.Contains("\"transmission_type\":1"), 10000));
            Assert.Contains("\"StartDate\":\"2026-12-20T10:00:00\"", Sent("POST", "vehicle/filter").Body);
            Assert.Contains("\"Lat\":30.05", Sent("POST", "vehicle/filter").Body);

            // A promo link while signed in opens the promotions page showing the code.
            Phone.Link("https://dalberex.example/link?type=promo&promo_code=SPRING");

            See("DriverPromotionsAndGiftsPage", "SPRING");
        }

        [Fact]
        public void the_help_centre_offers_the_user_trips_and_sends_an_inquiry()
        {
            Start(Driver);
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("Faq");
            Phone.Tap("Still need help contact us");

            // The help centre must offer a trip-related topic before the general inquiry path is
            // taken.
            See("HelpCenterPage", "One of my trips");
            Phone.Tap("General inquiry");
            Phone.Tap("Something else");
            Phone.Type("TextEditor", "Where is my refund");
            Phone.Tap("Message us");
            Phone.Answer("OK");

            Assert.Contains("Where is my refund", Sent("POST", "identity/contact_us").Body);
            // Besides the request body, the run must finish with no recorded errors.
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void a_complaint_about_a_completed_trip_is_sent_with_its_type_and_trip()
        {
            // Seeds one completed trip with both ratings done and a single empty invoice entry;
            // the complaint form is then expected to list T-5 under Completed.
            Start(Driver, Answer("POST vehicle/trip/driver_trips", new[] { new { trip_code = "T-5", trip_from = "2026-11-01T10:00:00", trip_to = "2026-11-03T10:00:00", vehicle_rated = true, owner_rated = true } }), Answer("GET vehicle/trip/trip_invoices", new[] { new { } }));
            See("Trips non caps");
            Phone.Tap("More non caps");
            Phone.Tap("Faq");
            Phone.Tap("Still need help contact us");
            Phone.Tap("One of my trips");

            Phone.Tap("TripTypePicker");
            Phone.Answer("Completed");
            Phone.Tap("TripPicker");
            Phone.Answer("T-5");
            Phone.Tap("ComplainTypePicker");
            Phone.Answer("Completed trip complain");
            Phone.Type("MessageEditor", "The car was late");
            Phone.Tap("Send message");
            Phone.Answer("OK");

            var body = Sent("POST", "identity/contact_us").Body;
            // The body must carry the complaint type code TsComC, the trip code and the typed
            // message.
            Assert.Contains("TsComC", body);
            Assert.Contains("T-5", body);
            Assert.Contains("The car was late", body);
        }

        [Fact]
        public void the_terms_open_from_the_more_tab()
        {
            Start(Driver);
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("TermsAndConditionsButton");

            // The terms page must open with no recorded errors.
            See("TermsAndConditions");
            Assert.Empty(Phone.Errors);
        }

        [Fact]
        public void how_it_works_opens_from_the_more_tab()
        {
            // This seed is passed raw, without the success envelope, and Start gives its path the
            // /api/ prefix; it lists two topics.
            Start(Driver, ("GET how_dalberex_works", new[] { new { Role = "Renter", Topics = new[] { new { Title = "Find a car", Description = "Search by place and dates" }, new { Title = "Pick it up", Description = "Meet the owner" } } } }));
            See("Trips non caps");

            Phone.Tap("More non caps");
            Phone.Tap("HowItWorksButton");
            See("HowDalberexWorksPage", "Search by place and dates");

            // Tapping a topic title must reveal its description.
            Phone.Tap("Pick it up");

            See("Meet the owner");
        }
    }
}
