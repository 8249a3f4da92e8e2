/*
 * Turns a driver trip's from/to timestamps and integer status into display values: day count, time
 * left until drop-off, localized dates and pickup/drop-off times. The constructor computes these
 * once against DateTime.Now. The displayed pickup time is a getter that reads TripStatus, so the
 * constructor must assign TripStatus before StartTimeFormat.
 */
using System;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Mvvm;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public class DriverTripDetail : BindableBase
    {
        #region Public Properties

        private double TotalTripDuration { get; }

        private string From { get; }
        public int TripStatus { get; set; }
        public string EndTimeFormat { get; set; }

        public string StartTimeFormat { get; set; }

        public DateTime PickUpDate { get; set; }

        public DateTime DropOffDate { get; set; }

        public string RemaingLeft { get; set; }

        public int TripDuration { get; set; }

        public string ToTripDuration { get; set; }

        public string TripRental { get; set; }

        public string To { get; set; }

        public string ToDayMonth { get; set; }

        public string FromDayMonth { get; set; }
        /// <summary>
        /// For Ongoing, DriverInitiatedPickup and OwnerRequestedRetryPickupInspection trips whose
        /// pickup date is today or earlier, this returns PickUpDate passed through RoundUp with a
        /// one-hour step. Every other case returns PickUpDate unchanged.
        /// </summary>
        public DateTime DisplStartTimeFormatayedPickUpDate
        {
            get
            {
                // NotStarted is passed as the default to ConvertToEnum.
                var tripStatus = TripStatus.ConvertToEnum(Dalberex.Modules.Vehicle.Enums.TripStatus.NotStarted);
                if (tripStatus == Dalberex.Modules.Vehicle.Enums.TripStatus.Ongoing ||
                    tripStatus == Dalberex.Modules.Vehicle.Enums.TripStatus.DriverInitiatedPickup ||
                    tripStatus == Dalberex.Modules.Vehicle.Enums.TripStatus.OwnerRequestedRetryPickupInspection)
                {
                    return PickUpDate.Date <= DateTime.Today
                        ? PickUpDate.RoundUp(TimeSpan.FromHours(1))
                        : PickUpDate;
                }

                return PickUpDate;
            }
        }
        #endregion

        #region Constructor

        public DriverTripDetail(DriverTripDetails driverTripDetails)
        {
            // Day count between the TripFrom and TripTo dates as given by GetDaysCount; TripRental
            // repeats the same count as text.
            TripDuration = DateTimeHandler.GetDaysCount(new DateTimeHandler(driverTripDetails.TripFrom).Date,
                new DateTimeHandler(driverTripDetails.TripTo).Date);

            // Hours from now until drop-off; the value is negative once TripTo has passed.
            TotalTripDuration = (new DateTimeHandler(driverTripDetails.TripTo).Date - DateTime.Now).TotalHours;

            // Picks the largest unit. With 2 days 5 hours left, Days is 2 and the +1 formats 3
            // into AppResource.days. With 0 days 5 hours, 5 goes into baseHours. Under an hour, or
            // a drop-off already past (negative Days and Hours), falls to the 0 hours text.
            if ((new DateTimeHandler(driverTripDetails.TripTo).Date - DateTime.Now).Days > 0)
                ToTripDuration = string.Format(AppResource.days ?? "",
                        (new DateTimeHandler(driverTripDetails.TripTo).Date - DateTime.Now).Days + 1)
                    .ConvertToCurrentCulture();
            else if ((new DateTimeHandler(driverTripDetails.TripTo).Date - DateTime.Now).Hours > 0)
                ToTripDuration = string.Format(AppResource.baseHours ?? "",
                        (new DateTimeHandler(driverTripDetails.TripTo).Date - DateTime.Now).Hours)
                    .ConvertToCurrentCulture();
            else
                ToTripDuration = $"{0} {AppResource.hours}".ConvertToCurrentCulture();

            // Full date-time strings fall back to empty when Localized is null.
            From = new DateTimeHandler(driverTripDetails.TripFrom, DateFormat.FullDateTime).Localized ?? "";
            To = new DateTimeHandler(driverTripDetails.TripTo, DateFormat.FullDateTime).Localized ?? "";
            ToDayMonth = new DateTimeHandler(driverTripDetails.TripTo, DateFormat.MonthDayTwoDigit).Localized ?? "";
            FromDayMonth = new DateTimeHandler(driverTripDetails.TripFrom, DateFormat.MonthDayTwoDigit).Localized ?? "";
            TripRental =
                $"{DateTimeHandler.GetDaysCount(new DateTimeHandler(driverTripDetails.TripFrom).Date, new DateTimeHandler(driverTripDetails.TripTo).Date)}";
            PickUpDate = new DateTimeHandler(driverTripDetails.TripFrom).Date;
            DropOffDate = new DateTimeHandler(driverTripDetails.TripTo).Date;
            // OwnerRejectedPickupInspection, Completed, Missed and Cancelled show the exact time;
            // others show it as a "before" deadline.
            EndTimeFormat = driverTripDetails.TripStatus == (int)Enums.TripStatus.Completed || driverTripDetails.TripStatus == (int)Enums.TripStatus.Missed ||
                            driverTripDetails.TripStatus == (int)Enums.TripStatus.OwnerRejectedPickupInspection || driverTripDetails.TripStatus == (int)Enums.TripStatus.Cancelled
                ? new DateTimeHandler(DropOffDate, DateFormat.Time).Localized
                : string.Format(AppResource.before, new DateTimeHandler(DropOffDate, DateFormat.Time).Localized);
            // Must stay before StartTimeFormat. Otherwise the displayed pickup time would be
            // evaluated while TripStatus is still 0.
            TripStatus = driverTripDetails.TripStatus;
            // Uses the same status split as EndTimeFormat, with the after format around the
            // displayed pickup time.
            StartTimeFormat = driverTripDetails.TripStatus == (int)Enums.TripStatus.Completed || driverTripDetails.TripStatus == (int)Enums.TripStatus.Missed ||
                              driverTripDetails.TripStatus == (int)Enums.TripStatus.OwnerRejectedPickupInspection || driverTripDetails.TripStatus == (int)Enums.TripStatus.Cancelled
                ? new DateTimeHandler(DisplStartTimeFormatayedPickUpDate, DateFormat.Time).Localized
                : string.Format(AppResource.after, new DateTimeHandler(DisplStartTimeFormatayedPickUpDate, DateFormat.Time).Localized);
        }
        #endregion

    }
}
