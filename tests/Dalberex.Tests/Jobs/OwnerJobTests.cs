using System;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    [Collection(JobsCollection.Name)]
    public sealed class OwnerJobTests : JobTest
    {
        private static readonly object _vehicle = new { vehicle_code = "V-9", make = new { Name = "Kia" }, model = new { Name = "Rio" }, manufacture_year = 2022, trip_preferences = new { }, schedule = new { }, license = new { VerificationStatus = 3 }, auto_care_inspection = new { } };

        [Fact]
        public void J18_listing_a_car_starts_with_its_make()
        {
            Start(Owner, Answer("GET vehicle/makes", new[] { new { Code = "M-1", Name = "Kia" } }));
            See("Earnings caps");

            Phone.Link("https://dalberex.example/link?type=list-car");

            See("AddVehicleInfoPage");
            Sent("GET", "vehicle/makes");
        }

        [Fact]
        public void J19_the_cars_tab_lists_the_owner_vehicles()
        {
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }));

            See("Earnings caps", "VehicleListPage");
            Sent("GET", "vehicle/my_vehicles");
            See("Rio");
        }

        [Fact]
        public void J18_a_rejected_own_policy_is_sent_again_from_the_insurance_step_once_it_has_a_provider()
        {
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }),
                Answer("GET vehicle/get_insurance_document", new { ProviderName = "Misr Insurance", ExpiryDate = "2026-01-01", VerificationStatus = 3, Image = new { ImageCode = "I-1" } }), ("PUT vehicle/add_vehicle_insurance", Ok),
                Answer("GET vehicle/distance_earnings_example", new[] { new { DeliveryDistance = 10, DeliveryFees = 50 }, new { DeliveryDistance = 40, DeliveryFees = 150 } }));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            Phone.Tap("Edit");
            Phone.Tap("Vehicle insurance");

            Phone.Tap("Standard insurance #2");
            Phone.Tap("Continue");
            See("AddInsurancePolicyPage", "Misr Insurance");
            Phone.Tap("Select date");
            Phone.Type("InsuranceProviderEntry", "");
            Phone.Tap("Update vehicle insurance");
            See("Insurance provider is required");
            Assert.DoesNotContain(Server.Requests, r => r.Path.EndsWith("add_vehicle_insurance"));

            Phone.Type("InsuranceProviderEntry", "Misr Insurance");
            Phone.Tap("Update vehicle insurance");

            var sent = Sent("PUT", "vehicle/add_vehicle_insurance").Body;
            Assert.Contains("\"IsStandardInsurance\":false", sent);
            Assert.Contains("I-1", sent);

            Phone.Answer("OK");
            Phone.Tap("Car delivery");
            Phone.Type("IsDeliveryEnabled", "on");
            See("10 Kms", "40 Kms", "20 per km");
        }

        [Fact]
        public void J20_the_owner_opens_a_car_calendar_from_its_details()
        {
            Start(Owner, Answer("GET vehicle/my_vehicles", new[] { _vehicle }), Answer("GET vehicle/specs", new { Accessories = new object[0], FeatureGroups = new object[0] }), Answer("GET vehicle/pricing_range", null), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9" }));
            See("Earnings caps");
            Push("CAR-ACT", new { vehicle_code = "V-9" });
            Phone.Answer("Check");
            See("VehicleDetailsPage");

            Phone.Tap("Edit");
            Phone.Tap("Availability");

            See("OwnerCalendarAvailabilityPage");
            Assert.Contains("V-9", Sent("GET", "vehicle/vehicle_details").Path);
            Phone.Tap("arrow_right_red_3");
            See(DateTime.Today.AddMonths(1).ToString("MMMM yyyy"));
        }

        [Fact]
        public void J21_the_owner_accepts_a_booking_request()
        {
            Start(Owner, Answer("GET vehicle/booking/owner_booking_details", new { booking_code = "B-9", driver_name = "Nour Driver", vehicle_summary = new { code = "V-9" }, book_from = "2027-01-10T10:30:00" }), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }), ("POST vehicle/booking/accept_booking", Ok));
            See("Earnings caps");
            Push("BK-SNT", new { booking_code = "B-9" });
            Phone.Answer("Check");
            See("OwnerBookingDetailsPage", "Nour Driver");

            Phone.Tap("ConfirmBookingButton");
            if (Phone.Dialogs.Count > 0)
            {
                Phone.Answer(Phone.Dialogs[0].Choices[0]);
            }

            Assert.Contains("B-9", Sent("POST", "vehicle/booking/accept_booking").Body);
            See("AcceptRequestSuccessfulPage");
            See("label \"Sun 10 Jan\"", "label \"10:30 AM\"");
        }

        [Fact]
        public void J21_the_booking_invoice_shows_and_explains_its_lines()
        {
            Start(Owner, Answer("GET vehicle/booking/owner_booking_details", new { booking_code = "B-9", driver_name = "Nour Driver", vehicle_summary = new { code = "V-9" } }), Answer("GET vehicle/vehicle_details", new { VehicleCode = "V-9", Images = new { profile_image = new { } }, License = new { } }),
                Answer("GET payment/transactions/booking_invoices", new { InvoicesDetails = new[] { new { title = "Rental", lines = new[] { new { title = "Three days", description = "Daily rate times days", net_total = 900 } }, total = 900 } } }));
            See("Earnings caps");
            Push("BK-SNT", new { booking_code = "B-9" });
            Phone.Answer("Check");
            See("OwnerBookingDetailsPage");

            Phone.Tap("Invoice");
            Phone.Tap("Three days");

            Assert.Contains("B-9", Sent("GET", "payment/transactions/booking_invoices").Path);
            Assert.Equal("Daily rate times days", Phone.Dialogs[0].Message);
        }

        [Fact]
        public void J22_a_confirmed_booking_push_opens_the_owner_trip()
        {
            Start(Owner, Answer("GET vehicle/trip/owner_trip_details", new { TripCode = "T-9", DriverName = "Nour Driver" }));
            See("Earnings caps");

            Push("BR-CNF-O", new { trip_code = "T-9" });
            Phone.Answer(Phone.Dialogs[0].Choices[0]);

            See("OwnerTripDetailsPage");
            Assert.Contains("T-9", Sent("GET", "vehicle/trip/owner_trip_details").Path);
        }

        [Fact]
        public void J25_the_earnings_tab_shows_the_owner_incentives()
        {
            Start(Owner, Answer("GET vehicle/get_vehicles_depreciation", new object[0]));
            See("Earnings caps");

            Phone.Tap("Earnings caps");

            See("OwnerIncentivePage");
            Sent("GET", "vehicle/get_vehicles_depreciation");
        }
    }
}
