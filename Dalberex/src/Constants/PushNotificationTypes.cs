/*
 * Defines the string codes for push notifications, one const per notification kind, and sorts them
 * into four lists by the suffix of the const name: AdminTypes, BothTypes, DrarinoTypes and
 * OwnerTypes. Each list is built from the constants above rather than from new literals, so every
 * code's value is written once. A caller can test an incoming code with List<string>.Contains,
 * which compares whole strings ordinally and case-sensitively. A code may sit in more than one
 * list, and the _ToRyder and _ToPilot codes sit in none.
 */
using System.Collections.Generic;

namespace Dalberex.Constants
{
  /// <summary>
  /// The class is static and holds only consts and static readonly lists, so it cannot be
  /// instantiated and needs no setup before use.
  /// </summary>
  public static class PushNotificationTypes
  {
    /// <summary>
    /// Every value below is a C# const, so the compiler copies it into each caller that uses it.
    /// Changing a value therefore means rebuilding those callers as well, or they keep comparing
    /// against the old string.
    /// </summary>
    public const string Text_ToBoth = "TXT";
    public const string VoucherAdded_ToBoth = "VOCHR";
    public const string PromoCodeCreatedSuccessfully_ToBoth = "Dalberex_PC_CS";
    public const string BillingInvoiceAdded_ToDriver = "BILLING-INVOICE";
    /// <summary>
    /// The driver and owner credit-note codes are separate strings, "DRV-CRDT-NOTE-CREAT" here and
    /// "OWN-CRDT-NOTE-CREAT" below. The first is listed only in DrarinoTypes and the second only in
    /// OwnerTypes.
    /// </summary>
    public const string CreditNoteCreated_ToDriver = "DRV-CRDT-NOTE-CREAT";
    public const string PenaltyInvoiceApplied_ToBoth = "PEN-INV-APL";
    public const string CreditNoteCreated_ToOwner = "OWN-CRDT-NOTE-CREAT";
    public const string EarningsInvoiceAdded_ToOwner = "EARNINGS-INVOICE";
    public const string AccountSuspended_ToBoth = "USR-SSP";
    public const string AccountActivated_ToBoth = "USR-ACT";
    public const string IdentificationDocRejected_ToBoth = "NAT-REJ";
    public const string IdentificationDocRejectedForExpiry_ToBoth = "NAT-REJ-EXP";
    public const string IdentificationDocRejectedForInvalid_ToBoth = "NAT-REJ-IDOC";
    public const string IdentificationDocRejectedForUnclear_ToBoth = "NAT-REJ-PUNCLEAR";
    public const string IdentificationDocVerified_ToBoth = "NAT-VRF";
    /// <summary>
    /// Unlike the other codes, this one is lower case with underscores. Matching is case-sensitive,
    /// so "USER_NAT_VER" would match neither this code nor "NAT-VRF". Both verified codes are in
    /// BothTypes, so either exact spelling passes a BothTypes check.
    /// </summary>
    public const string IdentificationDocVerified2_ToBoth = "user_nat_ver";
    public const string DrivingLicenseAboutToExpire_ToAdmin = "EX-DRV-LIC-O";
    public const string DrivingLicenseExpired_ToAdmin = "EX-DRV-LIC";
    public const string DriverDocumentsUpdated_ToAdmin = "DRV-DOCS";
    public const string AccountReActivated_ToDriver = "USR-RACT-D";
    public const string AccountSuspended_ToDriver = "USR-SSP-D";
    public const string DriverAccountSuspendedForUserDisciplinary_ToDriver = "UD-DRV-ACNT-SPN";
    public const string DrivingLicenseExpired_ToDriver = "DRV-L-EXP";
    public const string DrivingLicenseRejected_ToDriver = "DRV-L-REJ";
    public const string DrivingLicenseRejectedForInvalid_ToDriver = "DRV-L-REJINVALID";
    public const string DrivingLicenseRejectedForFake_ToDriver = "DRV-L-REJFAKE";
    public const string DrivingLicenseRejectedForUnclear_ToDriver = "DRV-L-REJ-PUNCLEAR";
    public const string DrivingLicenseVerified_ToDriver = "DRV-L-VRF";
    /// <summary>
    /// The value is "DRV-L-VRF" (DrivingLicenseVerified_ToDriver) joined by an underscore to
    /// "NAT-VRF" (IdentificationDocVerified_ToBoth). Lookups match whole strings, so this combined
    /// code is a distinct entry and does not count as either of its parts.
    /// </summary>
    public const string DrivingLicenseVerifiedAndIdentificationDocVerified_ToDriver = "DRV-L-VRF_NAT-VRF";
    public const string DriverVerified_ToDriver = "DRV-VERF";
    public const string ResidencyVerified_ToDriver = "RES-VRF";
    public const string ResidencyRejected_ToDriver = "RES-REJ";
    public const string CriminalRecordRejected_ToDriver = "DRV-CRMNL-REJ";
    public const string CriminalRecordRejectedForFake_ToDriver = "DRV-CRMNL-REJFAKE";
    public const string CriminalRecordRejectedForUnclear_ToDriver = "DRV-CRMNL-REJ-PUNCLEAR";
    public const string CriminalRecordRejectedForInvalid_ToDriver = "DRV-CRMNL-REJINVALID";
    public const string SupportingDocumentsVerified_ToDriver = "DRV-CRMNL-VRF";
    /// <summary>
    /// The value extends the one two codes above by "_CRMNL-VRF". Because matching is exact, it
    /// must be listed on its own, and it is in DrarinoTypes.
    /// </summary>
    public const string DrivingLicenseVerifiedAndIdentificationDocVerifiedAndCriminalDocVerified_ToDriver = "DRV-L-VRF_NAT-VRF_CRMNL-VRF";
    public const string AccountReActivated_ToOwner = "USR-RACT-O";
    public const string OwnerAccountSuspended_ToOwner = "USR-SSP-O";
    public const string OwnerAccountSuspendedForUserDisciplinary_ToOwner = "UD-OWN-ACNT-SPN";
    public const string PersonalInsuranceDocumentVerified_ToOwner = "CAR-VRF-PER-INS";
    public const string PersonalInsuranceDocumentRejected_ToOwner = "CAR-REG-PER-INS";
    public const string PersonalInsuranceDocumentRejected2_ToOwner = "CAR-REG-PER-INS-REAS2";
    public const string PersonalInsuranceDocumentExpiredByAdmin_ToOwner = "EX-INS-O";
    public const string StandardInsuranceExpiredByAdmin_ToOwner = "EX-INS-STD_O";
    public const string PremiumInsuranceExpiredByAdmin_ToOwner = "EX-INS-PRM_O";
    /// <summary>
    /// This code and the _ToPilot code on the next line are declared here but placed in none of the
    /// four lists. A Contains check against any of those lists returns false for "UD-RYD-CNL-TRP"
    /// and "UD-PLT-ACNT-SPN".
    /// </summary>
    public const string RyderAccountSuspendedForUserDisciplinaryCancelTrip_ToRyder = "UD-RYD-CNL-TRP";
    public const string PilotAccountSuspendedForUserDisciplinaryCancelTrip_ToPilot = "UD-PLT-ACNT-SPN";
    public const string BookingRequestConfirmed_ToBoth = "BR-CNF";
    /// <summary>
    /// "CNFRM_BR-CNL-AD" differs from ConfirmedBookingRequestCancelledByAdmin_ToDriver
    /// ("CNFRM-BR-CNL-AD") only in the separator after CNFRM. The underscore form is in BothTypes
    /// and the hyphen form is in DrarinoTypes, so a sender must use the exact separator for the
    /// intended list.
    /// </summary>
    public const string ConfirmBookingRequestCancelledByAdmin_ToBoth = "CNFRM_BR-CNL-AD";
    public const string TripStarted_ToBoth = "TRP-STR";
    /// <summary>
    /// The same underscore/hyphen pair appears here: "CNFRM_BR-CNL-O" and
    /// ConfirmedBookingRequestCancelledByOwner_ToDriver's "CNFRM-BR-CNL-O". Both are in
    /// DrarinoTypes, so either spelling matches there.
    /// </summary>
    public const string ConfirmBookingRequestCancelledByOwner_ToDriver = "CNFRM_BR-CNL-O";
    public const string DropOffChargesPaid_ToDriver = "DRV-DROP-CHRG";
    public const string TrafficFineNotPaid_ToDriver = "DRV-TRAFC-FIN-NOT-PAID";
    public const string InsuranceDeductibleIssuedNotPaid_ToDriver = "DRV-INSURN-DEDUC-NOT-PAID";
    public const string BookingRequestAccepted_ToDriver = "BK-ACP";
    /// <summary>
    /// "UD-DRV-PMNT-EXPW" is ExpiredTooManyBookings_ToDriver's "UD-DRV-PMNT-EXP" with a trailing W.
    /// Exact matching keeps the two apart, but a prefix test such as StartsWith("UD-DRV-PMNT-EXP")
    /// would accept both.
    /// </summary>
    public const string BookingRequestAcceptedWarning_ToDriver = "UD-DRV-PMNT-EXPW";
    /// <summary>
    /// "BK-ACP_OTHR-CNL" begins with the previous line's "BK-ACP". Contains compares whole strings,
    /// so the two are told apart, while a prefix check would treat this code as a plain acceptance.
    /// </summary>
    public const string BookingRequestAcceptedOtherRequestsCancelled_ToDriver = "BK-ACP_OTHR-CNL";
    public const string BookingRequestRejected_ToDriver = "BK-REJ";
    public const string BookingRequestCancelledByOwner_ToDriver = "BR-CNL-O";
    public const string ConfirmedBookingRequestCancelledByOwner_ToDriver = "CNFRM-BR-CNL-O";
    public const string BookingRequestCancelledByAdmin_ToDriver = "BR-CNL-AD";
    public const string ConfirmedBookingRequestCancelledByAdmin_ToDriver = "CNFRM-BR-CNL-AD";
    public const string BookingRequestConfirmed_ToDriver = "BR-CNF-D";
    public const string CanceledTooManyPendingBookings_ToDriver = "UD-DRV-CNL-PND-BK";
    public const string CanceledTooManyConfirmedBookings_ToDriver = "UD-DRV-CNL-CNF-BK";
    public const string ExpiredTooManyBookings_ToDriver = "UD-DRV-PMNT-EXP";
    public const string PendingBookingRequestExpired_ToDriver = "BR-PND-EXP-D";
    public const string TripCompletedDropOff_ToDriver = "TRP-CMP";
    public const string InspectionRejected_ToDriver = "INS-REJ-O";
    public const string InspectionRetry_ToDriver = "INS-RET-O";
    public const string TripEndedByAdmin_ToDriver = "ADM-END-TRIP-DRIV";
    public const string TripStarted_ToDriver = "TRP-STR-D";
    public const string BookingRequestSentToVehicleAboutToUnPublish_ToDriver = "BK-SNT-VCL-UNPUB";
    public const string MajorAccidentReported_ToDriver = "ACC-REP-D";
    public const string VehicleVerified_ToOwner = "CAR-VRF";
    public const string AccidentReported_ToOwner = "ACC-REP";
    public const string TrafficFineReported_ToOwner = "TRAF-FIN";
    public const string DropOffChargesPaid_ToOwner = "OWN-PAID-DROP-CHRG";
    public const string TrafficFinePaid_ToOwner = "OWN-PAID-TRFIC-FIN";
    public const string AccidentInsuranceDeductiblePaid_ToOwner = "OWN-PAID-ACDNT-INSRNC";
    public const string TrafficFineNotPaid_ToOwner = "OWN-TRAFC-FIN-NOT-PAID";
    public const string InsuranceDeductibleIssuedNotPaid_ToOwner = "OWN-INSURN-DEDUC-NOT-PAID";
    public const string TripEndedByAdmin_ToBoth = "ADM-END-TRIP";
    public const string VehicleLicenseAboutToExpire_ToAdmin = "EX-VCL-LIC-O";
    public const string VehicleLicenseExpired_ToAdmin = "EX-VCL-LIC";
    public const string BookingRequested_ToOwner = "BK-SNT";
    public const string BookingRequestedWithWarning1_ToOwner = "UD-OWN-RJW-BK-1";
    public const string BookingRequestedWithWarning2_ToOwner = "UD-OWN-RJW-BK-2";
    public const string RejectedTooManyBookings1_ToOwner = "UD-OWN-RJ-BK-1";
    public const string RejectedTooManyBookings2_ToOwner = "UD-OWN-RJ-BK-2";
    public const string ExpiredTooManyBookings1_ToOwner = "UD-OWN-BK-EXP-1";
    public const string ExpiredTooManyBookings2_ToOwner = "UD-OWN-BK-EXP-2";
    public const string CanceledTooManyAcceptedBookings_ToOwner = "UD-OWN-CNL-ACP-BK-1";
    public const string BookingRequestCancelledByAdmin_ToOwner = "BR-CNL-AD-TO-OW";
    public const string ConfirmedBookingRequestCancelledByAdmin_ToOwner = "CNFRM-BR-CNL-AD-TO-OW";
    public const string BookingRequestCancelledByDriver_ToOwner = "BR-CNL-D";
    public const string BookingRequestConfirmed_ToOwner = "BR-CNF-O";
    public const string PendingBookingRequestExpired_ToOwner = "BR-PND-EXP-O";
    public const string PendingBookingRequestExpiredWithWarning1_ToOwner = "UD-OWN-BK-EXPW-1";
    public const string PendingBookingRequestExpiredWithWarning2_ToOwner = "UD-OWN-BK-EXPW-2";
    public const string AcceptedBookingRequestExpired_ToOwner = "BR-ACP-EXP";
    public const string DriverInitiatedPickUp_ToOwner = "TRP-INT";
    public const string DriverReInitiatedPickUp_ToOwner = "TRP-INT_RTRY";
    public const string TripCompletedDropOff_ToOwner = "TRP-CMP-O";
    public const string TripEndedByAdmin_ToOwner = "ADM-END-TRIP-OWN";
    public const string TripStarted_ToOwner = "TRP-STR-O";
    public const string VehicleActivated_ToOwner = "CAR-ACT";
    public const string VehicleSuspended_ToOwner = "CAR-SSP";
    public const string VehicleReActivated_ToOwner = "CAR-REACT";
    public const string VehicleLicenseExpired_ToOwner = "CAR-L-EXP";
    public const string VehiclePictureUnclear_ToOwner = "CAR-P-UN";
    public const string VehicleInvalidDocument_ToOwner = "CAR-I-DOC";
    public const string VehicleLicenseRejected_ToOwner = "CAR-L-REJ";
    public const string VehicleLicenseVerified_ToOwner = "CAR-L-VRF";
    public const string VehicleAutoCareVerified_ToOwner = "CAR-INP-VRF";
    public const string VehicleAutoCareRejected_ToOwner = "CAR-INP-REJ";
    public const string VehicleServiceCentersChanged_ToOwner = "O-VSC-CHANGED";
    public const string VehicleAutoPublished_ToOwner = "CAR-AUTO_PUB";
    /// <summary>
    /// The value is mixed case ("O-V-Auto-PUB"), so an upper-cased incoming code would not match it
    /// under the case-sensitive lookup.
    /// </summary>
    public const string VehicleAutoPublished2_ToOwner = "O-V-Auto-PUB";
    public const string VehicleUnPublishedForAllowedExpiredBookingsCountExceeded_ToOwner = "UN-PUB-VCL-EXP-BK-CNT-EXD";
    public const string VehicleUnpublishedByAdmin_ToOwner = "UN-PUB-VCL-O";
    public const string VehiclePublishedByAdmin_ToOwner = "PUB-VCL-O";
    public const string AccountVerifiedAndVehicleVerifiedAndAutoCareNotUploaded_ToOwner = "USR-VRF_CAR-VRF_NAC-NOT";
    public const string AccountVerifiedAndVehicleVerifiedAndAutoCareVerified_ToOwner = "USR-VRF_CAR-VRF_NAC-VRF";
    public const string VehicleListingRejected_ToOwner = "CAR-REJ";
    public const string VehicleVerifiedAndAutoCareNotUploaded_ToOwner = "CAR-VRF_NAC-NOT";
    public const string VehicleVerifiedAndAutoCareNotUploadedButOptional_ToOwner = "CAR-VRF_NAC-NOT_OPTIONL";
    public const string VehicleVerifiedAndAutoCareUploaded_ToOwner = "CAR-VRF_NAC-VRF";
    public const string MajorAccidentReported_ToOwner = "ACC-REP-O";

    /// <summary>
    /// Holds all five _ToAdmin constants. The three driver-side ones appear in no other list, while
    /// the two vehicle-licence ones are also in OwnerTypes. The readonly modifier only stops the
    /// field from being reassigned. The list itself can still be changed through Add or Remove, and
    /// any such change alters the result of every later membership check.
    /// </summary>
    public static readonly List<string> AdminTypes =
    new List<string>
    {
      DrivingLicenseAboutToExpire_ToAdmin,
      DrivingLicenseExpired_ToAdmin,
      VehicleLicenseAboutToExpire_ToAdmin,
      VehicleLicenseExpired_ToAdmin,
      DriverDocumentsUpdated_ToAdmin
    };

    /// <summary>
    /// Holds all sixteen _ToBoth constants and nothing else. The order differs from the declaration
    /// order, which does not matter to Contains because it scans every entry until it finds a
    /// match.
    /// </summary>
    public static readonly List<string> BothTypes =
    new List<string>
    {
      Text_ToBoth,
      BookingRequestConfirmed_ToBoth,
      TripStarted_ToBoth,
      AccountSuspended_ToBoth,
      PenaltyInvoiceApplied_ToBoth,
      VoucherAdded_ToBoth,
      PromoCodeCreatedSuccessfully_ToBoth,
      ConfirmBookingRequestCancelledByAdmin_ToBoth,
      AccountActivated_ToBoth,
      IdentificationDocRejected_ToBoth,
      IdentificationDocRejectedForExpiry_ToBoth,
      IdentificationDocRejectedForInvalid_ToBoth,
      IdentificationDocRejectedForUnclear_ToBoth,
      IdentificationDocVerified_ToBoth,
      IdentificationDocVerified2_ToBoth,
      TripEndedByAdmin_ToBoth
    };

    /// <summary>
    /// Holds all forty-five _ToDriver constants, in declaration order, and no _ToBoth codes. For
    /// example, "TRP-STR" (TripStarted_ToBoth) is found only in BothTypes, while its driver variant
    /// "TRP-STR-D" is found here, so a check that must accept both needs to consult both lists.
    /// </summary>
    public static readonly List<string> DrarinoTypes =
    new List<string>
    {
      BillingInvoiceAdded_ToDriver,
      CreditNoteCreated_ToDriver,
      AccountReActivated_ToDriver,
      AccountSuspended_ToDriver,
      DriverAccountSuspendedForUserDisciplinary_ToDriver,
      DrivingLicenseExpired_ToDriver,
      DrivingLicenseRejected_ToDriver,
      DrivingLicenseRejectedForInvalid_ToDriver,
      DrivingLicenseRejectedForFake_ToDriver,
      DrivingLicenseRejectedForUnclear_ToDriver,
      DrivingLicenseVerified_ToDriver,
      DrivingLicenseVerifiedAndIdentificationDocVerified_ToDriver,
      DriverVerified_ToDriver,
      ResidencyVerified_ToDriver,
      ResidencyRejected_ToDriver,
      CriminalRecordRejected_ToDriver,
      CriminalRecordRejectedForFake_ToDriver,
      CriminalRecordRejectedForUnclear_ToDriver,
      CriminalRecordRejectedForInvalid_ToDriver,
      SupportingDocumentsVerified_ToDriver,
      DrivingLicenseVerifiedAndIdentificationDocVerifiedAndCriminalDocVerified_ToDriver,
      ConfirmBookingRequestCancelledByOwner_ToDriver,
      DropOffChargesPaid_ToDriver,
      TrafficFineNotPaid_ToDriver,
      InsuranceDeductibleIssuedNotPaid_ToDriver,
      BookingRequestAccepted_ToDriver,
      BookingRequestAcceptedWarning_ToDriver,
      BookingRequestAcceptedOtherRequestsCancelled_ToDriver,
      BookingRequestRejected_ToDriver,
      BookingRequestCancelledByOwner_ToDriver,
      ConfirmedBookingRequestCancelledByOwner_ToDriver,
      BookingRequestCancelledByAdmin_ToDriver,
      ConfirmedBookingRequestCancelledByAdmin_ToDriver,
      BookingRequestConfirmed_ToDriver,
      CanceledTooManyPendingBookings_ToDriver,
      CanceledTooManyConfirmedBookings_ToDriver,
      ExpiredTooManyBookings_ToDriver,
      PendingBookingRequestExpired_ToDriver,
      TripCompletedDropOff_ToDriver,
      InspectionRejected_ToDriver,
      InspectionRetry_ToDriver,
      TripEndedByAdmin_ToDriver,
      TripStarted_ToDriver,
      BookingRequestSentToVehicleAboutToUnPublish_ToDriver,
      MajorAccidentReported_ToDriver
    };

    /// <summary>
    /// Codes handled on the owner side. Unlike DrarinoTypes, it also contains
    /// TripEndedByAdmin_ToBoth and the two vehicle-licence _ToAdmin codes. Those codes therefore
    /// match here as well as in BothTypes or AdminTypes.
    /// </summary>
    public static readonly List<string> OwnerTypes =
    new List<string>
    {
      EarningsInvoiceAdded_ToOwner,
     CreditNoteCreated_ToOwner,
      AccountReActivated_ToOwner,
      OwnerAccountSuspended_ToOwner,
      OwnerAccountSuspendedForUserDisciplinary_ToOwner,
      PersonalInsuranceDocumentVerified_ToOwner,
      PersonalInsuranceDocumentRejected_ToOwner,
      PersonalInsuranceDocumentRejected2_ToOwner,
      PersonalInsuranceDocumentExpiredByAdmin_ToOwner,
      StandardInsuranceExpiredByAdmin_ToOwner,
      PremiumInsuranceExpiredByAdmin_ToOwner,
      VehicleVerified_ToOwner,
      AccidentReported_ToOwner,
      TrafficFineReported_ToOwner,
      DropOffChargesPaid_ToOwner,
      TrafficFinePaid_ToOwner,
      AccidentInsuranceDeductiblePaid_ToOwner,
      TrafficFineNotPaid_ToOwner,
      InsuranceDeductibleIssuedNotPaid_ToOwner,
      TripEndedByAdmin_ToBoth,
      VehicleLicenseAboutToExpire_ToAdmin,
      VehicleLicenseExpired_ToAdmin,
      BookingRequested_ToOwner,
      BookingRequestedWithWarning1_ToOwner,
      BookingRequestedWithWarning2_ToOwner,
      RejectedTooManyBookings1_ToOwner,
      RejectedTooManyBookings2_ToOwner,
      ExpiredTooManyBookings1_ToOwner,
      ExpiredTooManyBookings2_ToOwner,
      CanceledTooManyAcceptedBookings_ToOwner,
      BookingRequestCancelledByAdmin_ToOwner,
      ConfirmedBookingRequestCancelledByAdmin_ToOwner,
      BookingRequestCancelledByDriver_ToOwner,
      BookingRequestConfirmed_ToOwner,
      PendingBookingRequestExpired_ToOwner,
      PendingBookingRequestExpiredWithWarning1_ToOwner,
      PendingBookingRequestExpiredWithWarning2_ToOwner,
      AcceptedBookingRequestExpired_ToOwner,
      DriverInitiatedPickUp_ToOwner,
      DriverReInitiatedPickUp_ToOwner,
      TripCompletedDropOff_ToOwner,
      TripEndedByAdmin_ToOwner,
      TripStarted_ToOwner,
      VehicleActivated_ToOwner,
      VehicleSuspended_ToOwner,
      VehicleReActivated_ToOwner,
      VehicleLicenseExpired_ToOwner,
      VehiclePictureUnclear_ToOwner,
      VehicleInvalidDocument_ToOwner,
      VehicleLicenseRejected_ToOwner,
      VehicleLicenseVerified_ToOwner,
      VehicleAutoCareVerified_ToOwner,
      VehicleAutoCareRejected_ToOwner,
      VehicleServiceCentersChanged_ToOwner,
      VehicleAutoPublished_ToOwner,
      VehicleAutoPublished2_ToOwner,
      VehicleUnPublishedForAllowedExpiredBookingsCountExceeded_ToOwner,
      VehicleUnpublishedByAdmin_ToOwner,
      VehiclePublishedByAdmin_ToOwner,
      AccountVerifiedAndVehicleVerifiedAndAutoCareNotUploaded_ToOwner,
      AccountVerifiedAndVehicleVerifiedAndAutoCareVerified_ToOwner,
      VehicleListingRejected_ToOwner,
      VehicleVerifiedAndAutoCareNotUploaded_ToOwner,
      VehicleVerifiedAndAutoCareNotUploadedButOptional_ToOwner,
      VehicleVerifiedAndAutoCareUploaded_ToOwner,
      MajorAccidentReported_ToOwner
    };
  }
}
