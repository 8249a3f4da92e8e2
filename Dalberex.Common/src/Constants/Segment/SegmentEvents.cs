/*
 * Event-name strings grouped under Segment, covering sign-up, search, car listing, booking and
 * trip steps, and document verification. The constant's value is the event name, not its member
 * name. Several values differ from their members, so renaming a member leaves the string alone,
 * while editing a value changes the event name that consumers see. Values keep mixed
 * capitalisation exactly as written.
 */
using System;
namespace Dalberex.Common.Constants.Segment
{
    public static class SegmentEvents
    {
        /// <summary>
        /// The member name ends in Event, but the value is only "Sign Up".
        /// </summary>
        public const String SignUpEvent = "Sign Up";
        public const String SkippedProfilePictureAndEmail = "Skipped Profile Picture and Email";
        public const String SignUpClickedOwner = "Sign Up Clicked Owner";
        public const String SignUpClickedDriver = "Sign Up Clicked Driver";
        public const String SkipPreferredPaymentMethod = "Skip Preferred Payment Method";
        /// <summary>
        /// This value keeps "NationalId" as one word, while the later events spell it "National
        /// ID".
        /// </summary>
        public const String SkippedNationalId = "Skipped NationalId";
        public const String ContinueAsGuest = "Continue As Guest";
        public const String SearchCarEvent = "Search For A Car";
        public const String FilterSearchForACar = "Filter Search For A Car";      
        public const String AccountActivated = "Account Activated";
        public const String AccountVerified = "Account Verified";
        public const String CarViewEvent = "Car View";
        public const String RenterSortedCars = "Renter Sorted Cars";
        /// <summary>
        /// This value is mostly lower-case, unlike its title-case neighbours, and is kept character
        /// for character.
        /// </summary>
        public const String OwnerStartsCarListingFlow = "Owner starts car listing flow";
        public const String OwnerCompletesCarListing = "Owner Completes Car Listing";
        /// <summary>
        /// The member starts with Owner, but the value leaves it out: "Booking Response Expiry".
        /// </summary>
        public const String OwnerBookingResponseExpiry = "Booking Response Expiry";
        public const String CarLicenseExpiry = "Car License Expiry";
        public const String DrivingLicenseExpiry = "Driving License Expiry";
        public const String BookingRequestStarted = "Booking Request Started";
        /// <summary>
        /// The value adds "Sent", unlike BookingRequestStarted, whose value matches its member.
        /// </summary>
        public const String BookingRequest = "Booking Request Sent";
        public const String SimilarCarsChosen = "Similar Cars Chosen";
        public const String RequestAccepted = "Request Accepted";
        public const String RequestRejected = "Request Rejected";
        public const String PickupInspection = "Pickup Inspection";
        public const String InspectionAccepted = "Inspection Accepted";
        public const String TripStarted = "Trip Started";
        public const String TripEnded = "Trip Ended";       
        public const String UserRegistersFromGuestMode = "User Registers from Guest Mode";
        public const String UserRegistersFromGuestModeBooking = "User Registers from Guest Mode Booking";
        /// <summary>
        /// The "got verified" values use sentence case, for example "National ID got verified",
        /// while the Rejected and Submitted values use title case.
        /// </summary>
        public const String NationalIdGotVerified = "National ID got verified";
        public const String CarLicenseGotVerified = "Car license got verified";
        public const String DriverGotVerified = "Driver got verified";
        public const String DriverDrivingLicenseRejected = "Driver Driving License Rejected";
        /// <summary>
        /// The member is DrivingLicenseExpired, but the value begins "Driver Driving", matching
        /// DriverDrivingLicenseRejected rather than DrivingLicenseExpiry.
        /// </summary>
        public const String DrivingLicenseExpired = "Driver Driving License Expired";
        public const String NationalIdRejected = "National ID Rejected";
        public const String NationalIdSubmitted = "National ID Submitted";
        public const String CarLicenseRejected = "Car License Rejected";
        public const String CarAutoCareRejected = "Car AutoCare Rejected";
        public const String ResidencyVerified = "Residency Verified";
        public const String ResidencyRejected = "Residency Rejected";
        public const String ResidencySubmitted = "Residency Submitted";
        public const String CriminalRecordSubmitted = "Criminal Record Submitted";
        public const String CriminalRecordRejected = "Criminal Record Rejected";
        public const String PersonalInsuranceDocumentGotVerified = "Personal insurance document got verified";
        public const String PersonalInsuranceDocumentGotRejected = "Personal insurance document got rejected";
        public const String PersonalInsuranceDocumentExpired = "Personal insurance document Expired";
        /// <summary>
        /// The value names a document with no status word, unlike the verification events around
        /// it.
        /// </summary>
        public const String CarInspectionCertificate = "Car inspection certificate";
        public const String DrivingLicenseGotVerified = "Driving license got verified";
        public const String DrivingLicenseSubmitted = "Driving License Submitted";
        public const String CarLicenseSubmitted = "Car License Submitted";
        /// <summary>
        /// The member says CriminalGotVerified, while the value spells out "Criminal record got
        /// verified".
        /// </summary>
        public const String CriminalGotVerified = "Criminal record got verified";
        public const String SupportingDocumentsGotVerified = "Supporting documents got verified";
        public const String CreditCardEntered = "Credit Card Entered";
    }
}
