/*
 * Wraps a common-model booking in a ReactiveUI object whose settable properties map to JSON fields
 * and whose derived properties update on their own. The constructor copies every field from the
 * source booking, then wires the pipelines: pick-up and drop-off dates follow BookFrom and BookTo,
 * and the trip length in days follows those two dates. Display texts for pick-up and drop-off fall
 * back from delivery details to the vehicle's area and city. A once-per-second timer drives a
 * countdown to ExpiryDate. Static helpers merge trip and booking dates into a selection range,
 * taking the earlier start and the later end.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common;
using Dalberex.Common.Enums.Booking;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Extensions;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Trips;
using Dalberex.Common.Services;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Services.Booking;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public class BaseBooking : ReactiveObject
    {
        private readonly DateTime maximumDateTime;
        private readonly DateTime minimumDateTime;
        private readonly int minimumTripDuration;
        private readonly string minimumDateTimeFormatted;
        private readonly string minimumTimeFormatted;
        private readonly TimeSpan pickupSlotDuration;
        
        #region "Properties"

        [Reactive, JsonProperty("booking_code")]
        public string BookingCode     { get; set; }
        
        [Reactive, JsonProperty("book_from")]
        public DateTime BookFrom      { get; set; }
        
        [Reactive, JsonProperty("book_to")]
        public DateTime BookTo        { get; set; }
        
        [Reactive, JsonProperty("booking_date")]
        public DateTime BookingDate   { get; set; }
        
        [Reactive, JsonProperty("accepted_date")]
        public DateTime? AcceptedDate { get; set; }
        
        [Reactive, JsonProperty("booking_status")]
        public int? BookingStatus     { get; set; }
        
        [Reactive, JsonProperty("expired_by")]
        public int? ExpiredBy         { get; set; }
        
        [Reactive, JsonProperty("cancelled_by")]
        public int? CancelledBy       { get; set; }
        
        [Reactive, JsonProperty("payment_method")]
        public PaymentMethods PaymentMethod { get; set; }

        [Reactive, JsonProperty("credit_card_code")]
        public string CreditCardCode        { get; set; }
        
        [Reactive, JsonProperty("rejection_reason")]
        public string RejectionReason       { get; set; }
        
        [Reactive, JsonProperty("rejection_message")]
        public string RejectionMessage      { get; set; }
        
        [Reactive, JsonProperty("vehicle_summary")]
        public VehicleSummary VehicleSummary { get; set; }
        
        [Reactive, JsonProperty("trip_summary")]
        public TripSummary TripSummary       { get; set; }
        
        [Reactive, JsonProperty("pick_up")]
        public DeliveryLocation PickUp        { get; set; }
        
        [Reactive, JsonProperty("drop_off")]
        public DeliveryLocation DropOff       { get; set; }
        
        [Reactive, JsonProperty("km_package")]
        public KmPackage KmPackage            { get; set; }
        
        [Reactive, JsonProperty("allowed_kms")]
        public int? AllowedKms                { get; set; }
        
        [Reactive, JsonProperty("expiry_date")]
        public DateTime? ExpiryDate           { get; set; }

        [ObservableAsProperty]
        public DateTime PickUpDate   { get; }
        
        [ObservableAsProperty]
        public DateTime DropOffDate  { get; }

        [ObservableAsProperty]
        public int TripDurationInDays { get; }

        [ObservableAsProperty]
        public string PickupValue { get; }
        
        [ObservableAsProperty]
        public string DropOffValue { get; }

        [Reactive, JsonProperty("is_booking_extension")]
        public bool IsBookingExtension { get; set; }

        [Reactive, JsonProperty("parent_booking_id")]
        public int? ParentBookingId  { get; set; }

        [Reactive, JsonProperty("parent_booking_code")]
        public string ParentBookingCode  { get; set; }

        [ObservableAsProperty]
        public TimeSpan ResponseDuration  { get; }

        #endregion

        public BaseBooking(Common.Models.Booking.BaseBooking baseBooking)
        {
            // Only one of the two subtypes carries a code, so the normal booking's code is tried
            // first and then the extended booking's code; the result is null when the source is
            // neither type or the matching code is null.
            BookingCode = (baseBooking as BaseNormalBooking)?.BookingCode ?? (baseBooking as BaseExtendedBooking)?.ExtendedBookingCode;
            BookTo = baseBooking.BookTo;
            BookFrom = baseBooking.BookFrom;
            BookingDate = baseBooking.BookingDate;
            AcceptedDate = baseBooking.AcceptedDate;
            BookingStatus = baseBooking.BookingStatus;
            ExpiredBy = baseBooking.ExpiredBy;
            CancelledBy = baseBooking.CancelledBy;
            PaymentMethod = baseBooking.PaymentMethod;
            CreditCardCode = baseBooking.CreditCardCode;
            RejectionReason = baseBooking.RejectionReason;
            RejectionMessage = baseBooking.RejectionMessage;
            VehicleSummary = baseBooking.VehicleSummary;
            TripSummary = baseBooking.TripSummary;
            PickUp = baseBooking.PickUp;
            DropOff = baseBooking.DropOff;
            KmPackage = baseBooking.KmPackage;
            AllowedKms = baseBooking.AllowedKms;
            ExpiryDate = baseBooking.ExpiryDate;
            
            // Whole days between the two derived dates, rounded with Math.Round's default to-even
            // midpoint rule: 1.4 days gives 1, and 2.5 days gives 2. A drop-off earlier than
            // pick-up gives 0 rather than a negative count.
            this.WhenAnyValue(vm => vm.PickUpDate, vm => vm.DropOffDate)
                .Select(changed =>
                {
                    var duration = (changed.Item2 - changed.Item1);
                    return duration >= TimeSpan.Zero ? Convert.ToInt32(Math.Round(duration.TotalDays)) : 0;
                })
                .ToPropertyEx(this, vm => vm.TripDurationInDays);
            
            // PickUpDate and DropOffDate mirror BookFrom and BookTo, so a change to either booking
            // bound flows on into TripDurationInDays.
            this.WhenAnyValue(vm => vm.BookFrom)
                .ToPropertyEx(this, vm => vm.PickUpDate);

            this.WhenAnyValue(vm => vm.BookTo)
                .ToPropertyEx(this, vm => vm.DropOffDate);

            // WhenAnyValue on a property chain emits nothing while a link such as VehicleSummary
            // or PickUp is null. StartWith(null) gives each stream a first value so that
            // CombineLatest below can produce text before both chains resolve.
            var vehicleAddressObs = this.WhenAnyValue(vm => vm.VehicleSummary.Address).StartWith(null as Common.Models.Address.Address);
            var pickUpAddressDetailsObs = this.WhenAnyValue(vm => vm.PickUp.AddressDetails).StartWith(null as string);
            var dropOffAddressDetailsObs = this.WhenAnyValue(vm => vm.DropOff.AddressDetails).StartWith(null as string);
            
            // Chosen in order: non-blank pick-up AddressDetails, then the vehicle address's area
            // and city summary, then an empty string. For example, blank details with a known
            // vehicle address show that address's summary.
            vehicleAddressObs.CombineLatest(pickUpAddressDetailsObs)
                            .Select(changed => !string.IsNullOrWhiteSpace(changed.Item2) ? changed.Item2 : changed.Item1 != null ? changed.Item1.GetAreaCitySummary() : string.Empty)
                            .ToPropertyEx(this, vm => vm.PickupValue, string.Empty);
            
            // Same fallback as PickupValue, but the drop-off location's AddressDetails takes
            // priority over the vehicle's address.
            vehicleAddressObs.CombineLatest(dropOffAddressDetailsObs)
                .Select(changed => !string.IsNullOrWhiteSpace(changed.Item2) ? changed.Item2 : changed.Item1 != null ? changed.Item1.GetAreaCitySummary() : string.Empty)
                .ToPropertyEx(this, vm => vm.DropOffValue, string.Empty);
            
            // Interval emits for the first time after one second, so ResponseDuration stays at its
            // default until that first tick. From then on it is recomputed every second, and also
            // whenever ExpiryDate or BookingStatus changes.
            Observable
                .Interval(TimeSpan.FromSeconds(1))
                .Timestamp()
                .Select(timestamped => timestamped.Timestamp)
                .CombineLatest(this.WhenAnyValue(vm => vm.ExpiryDate), this.WhenAnyValue(vm => vm.BookingStatus))
                .Select(changed =>
                {
                    // A countdown is shown only while the status is 0 or 1 and an expiry is set;
                    // every other status, or a null status or expiry, yields zero.
                    if (changed.Item3 is 0 or 1 && changed.Item2 is {} responseDate)
                    {
                        // ExpiryDate is compared with the tick's local clock time; for example, an
                        // expiry at 10:05:00 seen at 10:04:30 gives 30 seconds. Once past expiry,
                        // the value is clamped to zero.
                        var responseDuration = responseDate - changed.Item1.LocalDateTime;
                            
                        return responseDuration >= TimeSpan.Zero
                            ? responseDuration
                            : TimeSpan.Zero;
                    }

                    return TimeSpan.Zero;
                })
                .ToPropertyEx(this, vm => vm.ResponseDuration);
        }

        /// <summary>
        /// Returns null when the booking is null, or when neither a trip date nor a booking date is
        /// available for the start or for the end. The booking dates are formatted as FullDateTime
        /// strings so that they go through the same DateTimeHandler string handling as the trip
        /// dates.
        /// </summary>
        public static SelectionRange GetSelectionRangeForBooking(BaseBooking bookingDriver)
        {
            if (bookingDriver == null) return null;

            var bookFrom = bookingDriver.BookFrom;
            var bookTo = bookingDriver.BookTo;
            string tripFrom = null;
            string tripTo = null;

            if (bookingDriver.TripSummary != null)
            {
                tripFrom = bookingDriver.TripSummary.TripFrom;
                tripTo = bookingDriver.TripSummary.TripTo;
            }

            // Start
            if (!TryGetDate(tripFrom, new DateTimeHandler(bookFrom, DateFormat.FullDateTime).Value, out var startDateTime, (left, right) => left < right))
            {
                return null;
            }

            // End
            if (!TryGetDate(tripTo, new DateTimeHandler(bookTo, DateFormat.FullDateTime).Value, out var endDateTime, (left, right) => left > right))
            {
                return null;
            }

            // Reading Value is safe here because each TryGetDate call above returned true, which
            // guarantees its out date is set.
            var selectedRange = new SelectionRange(startDateTime.Value, endDateTime.Value);

            return selectedRange;
        }

        /// <summary>
        /// Picks between a trip date string and a booking date string, and returns false only when
        /// both are blank. When both exist, the trip date is used if comparer(trip, booking) is
        /// true and the booking date otherwise. With the start comparer left &lt; right, trip day 5
        /// against booking day 3 gives false, so day 3 wins and the earlier date is kept. With the
        /// end comparer left &gt; right, the later date is kept.
        /// </summary>
        public static bool TryGetDate(string tripDate, string bookDate, [NotNullWhen(true)] out DateTime? outDate, [NotNull] Func<DateTime, DateTime, bool> comparer)
        {
            // Trip date available
            if (!string.IsNullOrWhiteSpace(tripDate))
            {
                var tripDateAsDate = new DateTimeHandler(tripDate).Date;
                if (!string.IsNullOrWhiteSpace(bookDate))
                {
                    var bookDateAsDateTime = new DateTimeHandler(bookDate).Date;
                    
                    // Both strings are non-blank at this point, so each one is parsed before the
                    // comparison.
                    outDate = (comparer.Invoke(tripDateAsDate, bookDateAsDateTime)) ? tripDateAsDate : bookDateAsDateTime;
                }
                // only trip date
                else
                {
                    outDate = tripDateAsDate;
                }
            }
            // Only Booking date
            else if (!string.IsNullOrWhiteSpace(bookDate))
            {
                outDate = new DateTimeHandler(bookDate).Date;
            }
            else
            {
                outDate = null;
                return false;
            }

            return true;
        }
    }

    public class BaseImage
    {
        public Image Image { get; set; }
    }

    /// <summary>
    /// Immutable name and numeric code pair, fixed in the constructor and exposed read-only.
    /// </summary>
    public class BaseLookupClass
    {
        public string Name { get; }
        public int Code { get; }

        public BaseLookupClass(string name, int code)
        {
            Name = name;
            Code = code;
        }
    }
}
