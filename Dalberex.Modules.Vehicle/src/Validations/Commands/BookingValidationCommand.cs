/*
 * Sets up the validation rules for a date-range selection used in a booking. Any existing rules
 * are cleared first. A required check is added if requested, and then one of two rule sets is
 * chosen. A new booking gets advance-notice, trip-duration, schedule and booking conflict,
 * pending-request, license and high-season rules. An extension gets an optional continuity rule,
 * duration rules with their own messages, and the same conflict and license rules. The rules only
 * hold the limits and blocked ranges passed in; the constructor runs none of them.
 */
using System;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.ValidationRules;
using Dalberex.Modules.Vehicle.Validations.Rules;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.Validations.Commands
{
    /// <summary>
    /// Fills the validatable object's rule list. All state lives in that object's Validations
    /// collection.
    /// </summary>
    sealed class BookingValidationCommand : BaseValidationsHandler<SelectionRange>
    {
        /// <summary>
        /// Only the first six arguments are required. Each blocked-range argument left out stays
        /// null and is handed to its rule unchanged.
        /// </summary>
        public BookingValidationCommand(IValidatableObject<SelectionRange> validatableObject,
            bool isRequired,
            bool isExtension,
            TimeSpan advanceNoticeDuration,
            TimeSpan minTripDuration,
            TimeSpan? maxTripDuration,
            string ownerName = null,
            int maximumNumberOfPendingRequestsForDriverAtATime = 0,
            DateTime? entityToBeExtendedFromPickUpDate = null,
            DateTime? entityToBeExtendedToDropOffDate = null,
            global::Core.FE.XAM.Utilities.SelectionRange[] ownerScheduleBlockedRanges = null,
            global::Core.FE.XAM.Utilities.SelectionRange[] ownerBookingsBlockedRanges = null,
            global::Core.FE.XAM.Utilities.SelectionRange[] driverBookingsBlockedRanges = null,
            global::Core.FE.XAM.Utilities.SelectionRange[] pendingBookingsBlockedRanges = null,
            global::Core.FE.XAM.Utilities.SelectionRange licenseBlockedRange = null,
            global::Core.FE.XAM.Utilities.SelectionRange entityToBeExtendedBlockedRange = null,
            global::Core.FE.XAM.Utilities.SelectionRange currentTimeBlockedRange = null,
            HighSeason intersectedHighSeason = null)
            : base(validatableObject)
        {
            // Clearing first means building a second command on the same object replaces the rules
            // instead of adding a second copy of each one.
            validatableObject.Validations.Clear();

            // When isRequired is false, no empty-selection rule is added. The other rules then
            // decide alone what an empty selection means.
            if (isRequired)
                validatableObject.Validations.Add(new IsNotNullOrEmptyRule<SelectionRange>() { ValidationMessage = AppResource.pleaseSelectDates });

            // The isExtension flag picks exactly one of the two rule sets below. The two sets
            // differ in their time-related rules, not in their conflict checks.
            if (!isExtension)
            {
                // Only new bookings check advance notice against the current time. No
                // ValidationMessage is set on this rule or the duration rules that follow, unlike
                // in the extension branch.
                validatableObject.Validations.Add(new IsGreaterThanCurrentTime()
                {
                    OwnerName = ownerName,
                    AdvanceNoticeDuration = advanceNoticeDuration,
                    CurrentTimeBlockedRange = currentTimeBlockedRange
                });
                validatableObject.Validations.Add(new IsDaysRangeGreaterOrEqualRule()
                {
                    MinDuration = minTripDuration,
                });
                validatableObject.Validations.Add(new IsDaysRangeLessOrEqualRule()
                {
                    MaxDuration = maxTripDuration,
                });
                validatableObject.Validations.Add(new IsOwnerScheduleNotViolated()
                {
                    OwnerName = ownerName,
                    OwnerScheduleBlockedRanges = ownerScheduleBlockedRanges
                });
                validatableObject.Validations.Add(new IsOwnerBookingsNotViolated()
                {
                    OwnerBookingsBlockedRanges = ownerBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsDriverBookingsNotViolated()
                {
                    DriverBookingsBlockedRanges = driverBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsPendingBookingsNotViolated()
                {
                    MaximumNumberOfPendingRequestsForDriverAtATime = maximumNumberOfPendingRequestsForDriverAtATime,
                    PendingBookingsBlockedRanges = pendingBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsLicenseNotViolated()
                {
                    LicenseBlockedRange = licenseBlockedRange
                });
                // The message is built only when a high season intersects the selection. It is
                // formatted from the resource with 5 and the season's start and end dates, then
                // converted to the current culture. With no intersecting season the message stays
                // null.
                validatableObject.Validations.Add(new IsLongEnoughForHighSeason()
                {
                    IntersectedHighSeason = intersectedHighSeason,
                    ValidationMessage = intersectedHighSeason != null ? string.Format(AppResource.highSeasonNotice, 5, intersectedHighSeason.StartDate, intersectedHighSeason.EndDate).ConvertToCurrentCulture() : null
                });
            }
            else
            {
                // The continuity rule needs both dates of the trip being extended. If either date
                // is null, the extension is accepted without checking that it follows on from that
                // trip.
                if (entityToBeExtendedFromPickUpDate != null && entityToBeExtendedToDropOffDate != null)
                {
                    validatableObject.Validations.Add(new IsDaysRangeAdjacentToPreviousDates
                    {
                        PickUpDate = entityToBeExtendedFromPickUpDate.Value,
                        DropOffDate = entityToBeExtendedToDropOffDate.Value,
                        ValidationMessage = "Selected range must be a continuation of the modified trip."
                    });
                }
                // Here the duration limits are written into the messages. A null maxTripDuration
                // is formatted as an empty string.
                validatableObject.Validations.Add(new IsDaysRangeGreaterOrEqualRule()
                {
                    MinDuration = minTripDuration,
                    ValidationMessage = string.Format(AppResource.notAvailableMin, minTripDuration),
                });
                validatableObject.Validations.Add(new IsDaysRangeLessOrEqualRule()
                {
                    MaxDuration = maxTripDuration,
                    ValidationMessage = string.Format(AppResource.notAvailableMax, maxTripDuration),
                });
                // The conflict and license rules match the new-booking branch. The current-time
                // and high-season rules are left out for extensions.
                validatableObject.Validations.Add(new IsOwnerScheduleNotViolated()
                {
                    OwnerName = ownerName,
                    OwnerScheduleBlockedRanges = ownerScheduleBlockedRanges
                });
                validatableObject.Validations.Add(new IsOwnerBookingsNotViolated()
                {
                    OwnerBookingsBlockedRanges = ownerBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsDriverBookingsNotViolated()
                {
                    DriverBookingsBlockedRanges = driverBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsPendingBookingsNotViolated()
                {
                    MaximumNumberOfPendingRequestsForDriverAtATime = maximumNumberOfPendingRequestsForDriverAtATime,
                    PendingBookingsBlockedRanges = pendingBookingsBlockedRanges
                });
                validatableObject.Validations.Add(new IsLicenseNotViolated()
                {
                    LicenseBlockedRange = licenseBlockedRange
                });
            }
        }
    }
}
