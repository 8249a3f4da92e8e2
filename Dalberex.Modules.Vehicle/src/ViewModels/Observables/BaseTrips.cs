/*
 * Adapts a trip model into a bindable view-model that exposes formatted pick-up and drop-off
 * times, duration and rental-day strings for display. The constructor parses the model's from/to
 * text into dates, then takes a status from whichever driver or owner trip type it receives. Each
 * date and status setter raises change notifications for the computed strings built from that
 * value, so bound views refresh when the source changes. The computed getters build their text
 * from these values and resource strings each time they are read.
 */
using System;
using System.ComponentModel;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Mvvm;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    /// <summary>
    /// Bindable base for trip rows; derives every display string on read rather than storing it.
    /// </summary>
    public class BaseTrips : BindableBase
     {
          private int _tripStatus;

          public int TripStatus
          {
               get => _tripStatus;
               set
               {
                    // SetProperty runs the callback only when the value actually changes; the time
                    // strings depend on IsTripDone, which depends on this status.
                    SetProperty(ref _tripStatus, value, () =>
                    {
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartTimeFormat)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndTimeFormat)));
                    });
               }
          }

          public string EndTimeFormat
          {
               get
               {
                    // The drop-off time is formatted as a 12-hour clock time.
                    var to = new DateTimeHandler(DropOffDate,
                         DateFormat.Hour12_h_mm_space_a);

                    // An unfinished trip shows the drop-off time wrapped in the "before" resource
                    // format.
                    if (!IsTripDone)
                    {
                         return string.Format(AppResource.before, to.Localized);
                    }

                    return to.Localized;
               }
          }

          public string StartTimeFormat
          {
               get
               {
                    var from = new DateTimeHandler(DisplayedPickUpDate,
                         DateFormat.Hour12_h_mm_space_a).Localized;

                    // An unfinished trip shows the pick-up time wrapped in the "after" resource
                    // format.
                    if (!IsTripDone)
                    {
                         return string.Format(AppResource.after, from);
                    }

                    return from;
               }
          }

          public string TripDuration
          {
               get
               {
                    // TimeSpan subtraction gives the duration, e.g. pick-up day 1 at 10:00 and
                    // drop-off day 3 at 13:30 give 2 days, 3 hours, 30 minutes; a drop-off earlier
                    // than pick-up yields negative components.
                    var duration = DropOffDate - DisplayedPickUpDate;

                    return string.Format(AppResource.daysHoursMinutesDuration, duration.Days, duration.Hours,
                         duration.Minutes);
               }
          }

          /// <summary>
          /// A plain auto-property, so setting it raises no change notification.
          /// </summary>
          public string ToTripDuration
          {
               get;
               set;
          }

          public string FromTripDuration
          {
               // Always returns the same waiting-for-driver resource text, whatever the trip
               // state.
               get => AppResource.waitingForDriver;
          }

          public string From
          {
               get
               {
                    var pickup = new DateTimeHandler(PickUpDate, DateFormat.DateTimeShort_ddd_h).Localized;
                    return pickup;
               }
          }

          public string TripRental
          {
               get
               {
                    // The day count comes from DateTimeHandler.GetDaysCount over the same pick-up
                    // and drop-off dates, rendered with default ToString formatting.
                    return DateTimeHandler.GetDaysCount(PickUpDate, DropOffDate).ToString();
               }
          }

          public string To
          {
               get
               {
                    var drop = new DateTimeHandler(DropOffDate, DateFormat.DateTimeShort_ddd_h).Localized;
                    return drop;
               }
          }

          public string FromDayMonth
          {
               get
               {
                    var pickup = new DateTimeHandler(PickUpDate, DateFormat.DateTimeShort_H).Localized;
                    return pickup;
               }
          }

          public string ToDayMonth
          {
               get
               {
                    var drop = new DateTimeHandler(DropOffDate, DateFormat.DateTimeShort_H).Localized;
                    return drop;
               }
          }

          private DateTime _pickUpDate;

          public DateTime PickUpDate
          {
               get => _pickUpDate;
               set
               {
                    // Every computed property that reads PickUpDate, directly or through
                    // DisplayedPickUpDate, is notified here so bindings re-read it.
                    SetProperty(ref _pickUpDate, value, () =>
                    {
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartTimeFormat)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(From)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(TripDuration)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(TripRental)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(FromDayMonth)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(DisplayedPickUpDate)));
                    });
               }
          }

          public DateTime DisplayedPickUpDate
          {
               // Mirrors PickUpDate; it has no setter, so its change notification is raised from
               // the PickUpDate setter.
               get => PickUpDate;
          }

          private DateTime _dropOffDate;

          public DateTime DropOffDate
          {
               get => _dropOffDate;
               set
               {
                    // Notifies each computed property built from the drop-off date.
                    SetProperty(ref _dropOffDate, value, () =>
                    {
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndTimeFormat)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(To)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(TripDuration)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(TripRental)));
                         OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToDayMonth)));
                    });
               }
          }

          /// <summary>
          /// Completed, Missed, OwnerRejectedPickupInspection and Cancelled count as done; every other
          /// value, including NotStarted, makes the start and end times read as "after" and "before".
          /// </summary>
          public bool IsTripDone => TripStatus == (int)Enums.TripStatus.Completed || TripStatus == (int)Enums.TripStatus.Missed ||
                                    TripStatus == (int)Enums.TripStatus.OwnerRejectedPickupInspection || TripStatus == (int)Enums.TripStatus.Cancelled;

          public BaseTrips(BaseTrip baseTrips)
          {
               // Each date string is parsed with DateTimeHandler, which is given two accepted
               // formats, one with year, weekday and seconds and one without.
               var pickUp = new DateTimeHandler(baseTrips.TripFrom,
                              DateFormat.YearLong_MMMM_d_dddd_space_hmm_a_ss,
                              DateFormat.LongM_MMMM_d_space_hmm_a)
                         .Date;
               var dropoff = new DateTimeHandler(baseTrips.TripTo,
                              DateFormat.YearLong_MMMM_d_dddd_space_hmm_a_ss,
                              DateFormat.LongM_MMMM_d_space_hmm_a)
                         .Date;
               // Dates are assigned through the properties, so the dependent notifications fire
               // here as well.
               PickUpDate = pickUp;
               DropOffDate = dropoff;

               // The type tests run in this order and the first match supplies the value: plain
               // driver and owner trips supply TripStatus, extended ones supply
               // TripExtensionStatus, and any other type leaves status 0.
               TripStatus = baseTrips is TripsDriver driverTrips
                    ? driverTrips.TripStatus
                    : baseTrips is ExtendedTripsDriver driverExtendedTrips
                         ? driverExtendedTrips.TripExtensionStatus
                         : baseTrips is TripOwner ownerTrips
                              ? ownerTrips.TripStatus
                              : baseTrips is ExtendedTripOwner ownerExtendedTrips
                                   ? ownerExtendedTrips.TripExtensionStatus
                                   : 0;
          }
     }
}
