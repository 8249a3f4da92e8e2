/*
 * Collects the key strings used to look up vehicle and booking settings, plus one default trip
 * length and one readonly flag. Each string constant other than VehicleSettingsGroup is a lookup
 * key whose text must match the settings source exactly. Several settings have more than one key,
 * such as the pickup, drop-off and payment-expiry entries with numbered variants. The constants
 * hold no setting values; units appear only in the member names.
 */
namespace Dalberex.Common.Settings
{
    public sealed class VehicleSettings
    {
        /// <summary>
        /// Because these are const, their text is copied into every assembly that uses them, so
        /// changing a value requires rebuilding those assemblies.
        /// </summary>
        public const string VehicleSettingsGroup = "Vehicle";

        /// <summary>
        /// A number of days rather than a lookup key, unlike the strings around it.
        /// </summary>
        public const int DefaultTripDays = 6;

        public const string AutoCareInspectionOptional = "AutoCareInspectionOptional";

        public const string RatingRequired = "RatingRequired";

        public const string EnableAutoPublish = "EnableAutoPublish";

        public const string FuelRate = "FuelRate";

        public const string FuelTankCapacity = "FuelTankCapacity";

        /// <summary>
        /// Member names and key text differ in places. Lookups match on the string, so keep the key
        /// text exactly as written, even where it does not match the member name.
        /// </summary>
        public const string DefaultNumberOfServiceCentersChosen = "DefualtServiceCentersNumber";

        public const string DurationDealersAndSubDealersSupportVehiclesAfterManufactureYear =
            "DealerAndSubDealerSupportingYears";

        public const string DurationToExpirePendingRequestInHours = "PendingOwnerActionInHours";

        public const string DurationToExpireSameDayBookingPendingRequestInHours =
            "SameDayBookingPendingRequestExpiryInHours";

        public const string DurationToExpireExtensionPendingRequestInHours =
            "ExtendedBookingPendingRequestExpiryInHours";


        public const string DurationToPayAcceptedRequestInHours = "PendingDriverActionInHours";

        /// <summary>
        /// The numbered variants are separate keys for the same kind of setting, and the key a
        /// caller reads decides which stored value it gets.
        /// </summary>
        public const string DurationToPayAcceptedRequestInHours2 = "AcceptedBookingExpiryHour";

        public const string DurationToPayAcceptedRequestInHours3 = "AcceptedRequestExpiryInHours";
        public const string DurationToPayAcceptedRequestInMinutes = "AcceptedRequestExpiryMinute";

        /// <summary>
        /// Keys with the Booking: prefix are different strings from similar plain keys; for the
        /// pickup hour, for example, there are both Booking:DefaultStartHour and
        /// MobileDefaultPickupHour.
        /// </summary>
        public const string DurationToPaySameDayBookingAcceptedRequestInHours =
            "Booking:SameDayBookingAcceptedRequestExpiryInHours";

        public const string DurationToPayExtenstionAcceptedRequestInHours =
            "ExtendedBookingPendingDriverPaymentExpiryInHours";


        public const string MaximumNumberOfPendingRequestsForDriverAtATime =
            "Booking:MaxNumberOfPendingRequestsForDriverAtATime";

        public const string DefaultPickUpHour = "Booking:DefaultStartHour";

        public const string DefaultPickUpHour2 = "MobileDefaultPickupHour";

        public const string DefaultDropOffHour = "MobileDefaultDropOffHour";

        public const string DefaultDropOffHour2 = "Booking:DefaultEndHour";

        public const string DefaultDropOffMinute = "Booking:DefaultEndMinute";

        public const string StartOfActiveHours = "StartOfActiveHours";

        public const string EndOfActiveHours = "EndOfActiveHours";

        public const string MinimumTripDurationInDays = "MinimumTripDurationInDays";

        public const string MinimumTripDurationInDays2 = "MinimumTripDays";

        public const string MinimumTripDurationInHours = "MinimumBookingTripHours";

        public const string MaximumTripDurationInDays = "MaximumTripDays";


        public const string MinimumExtensionTripDurationInHours = "MinExtensionTripDurationByHours";


        public const string AdvanceNoticeDurationBeforeBookingStartInDays = "AdvanceNoticeInDays";

        public const string DurationToBlockBookingBeforeVehicleLicenseExpiryInDays =
            "Booking:DaysToBlockAboutToExpiryVehicleLicenseDays";

        public const string GraceDurationAfterVehicleLicenseExpiryInMonths = "LicenseExpiryGracePeriodInMonths";

        public const string DurationBeforeLicenseExpiryForNotificationInDays = "DaysBeforeNotifyingLisenceExpirey";

        public const string DurationBeforePickupToExpireAcceptedRequestInDays = "DaysBeforePickupToExpireAcceptedBooking";

        public const string DailyKiloMetersLimit = "DailyKiloMetersLimit";

        public const string OwnerWeeklyDiscount = "OwnerWeeklyDiscount";

        public const string OwnerFortnightlyDiscount = "OwnerFortnightlyDiscount";

        public const string OwnerMonthlyDiscount = "OwnerMonthlyDiscount";

        public const string StandardInsuranceMinimumDailyRate = "StandardInsuranceMinimumDailyRate";

        public const string PremiumInsuranceMinimumDailyRate = "PremiumInsuranceMinimumDailyRate";

        public const string CarDeliveryMinimumDistanceInKm = "CarDeliveryMinimumDistanceInKM";

        public const string CarDeliveryMaximumDistanceInKm = "CarDeliveryMaximumDistanceInKM";

        public const string CarDeliveryDistancesExamples = "CarDeliveryDistancesExample";

        public const string FlexibleSearchRangeInDays = "FlexibleSearchRangeInDays";

        public const string ContactUsPhoneNumber = "DalberexTeamContactNumber";

        /// <summary>
        /// These three key strings do not mention similar cars at all, so searching the settings
        /// source for that wording will not find them.
        /// </summary>
        public const string SimilarCarsRequestLimit = "RequestLimit";

        public const string SimilarCarsPriceRange = "PriceRange";

        public const string SimilarCarsYearMinRange = "YearMinRange";

        public const string EarningGoals = "EarningGoalsKey";

        public const string DurationToBlockPickUpBeforeStartTimeInHours = "PickupRestrictionHours";

        public const string UpperBoundDurationForShortTripsInDays = "MaximumDaysLimitinBooking";

        /// <summary>
        /// EnableShortTripBonus maps to DaysLimitinBooking and the bonus percentage maps to
        /// BoostDaysLimitinBooking. Match stored settings by the key text, not by the member name.
        /// </summary>
        public const string EnableShortTripBonus = "DaysLimitinBooking";

        public const string ShortTipBonusInPercentage = "BoostDaysLimitinBooking";

        public const string BookingCartMinimumItems = "BookingCartMinimumItems";

        public readonly bool EnableMock;
    }
}
