/*
 * Flattens a TripOwner into a trip row ready for display. It copies the raw trip fields into the
 * inherited BaseOwnerTrip members. It then derives dates, pickup and drop-off text, the total, the
 * vehicle rating and a countdown string, all once, in the constructor. Every derived property is
 * get-only, so the object is a snapshot and does not refresh as time passes.
 */
using System;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    public sealed class OwnerTripsObservable : BaseOwnerTrip
    {
        public int TripStatus { get; }

        public DateTime FromDate { get; }

        public DateTime ToDate { get; }

        public string PickupValue { get; }

        public string DropOffValue { get; }

        public decimal TotalAmount { get; }

        public float TripVehicleRate { get; }

        public TimeSpan ResponseDuration { get; }

        public string ToTripDuration { get; }

        public OwnerTripsObservable()
        {
        }

        public OwnerTripsObservable(TripOwner trip) : base()
        {
            TripCode = trip.TripCode;
            TripFrom = trip.TripFrom;
            TripTo = trip.TripTo;
            BookingFrom = trip.BookingFrom;
            BookingTo = trip.BookingTo;
            Address = trip.Address;
            VehicleSummary = trip.VehicleSummary;
            KmPackage = trip.KmPackage;
            DriverId = trip.DriverId;
            DriverName = trip.DriverName;
            DriverPhoneNumber = trip.DriverPhoneNumber;
            DriverImage = trip.DriverImage;
            DriverRated = trip.DriverRated;
            OwnerTotalAmount = trip.OwnerTotalAmount;
            TripStatus = trip.TripStatus;
            // When TripFrom or TripTo is blank, the date stays at default(DateTime) and
            // DateTimeHandler is never called.
            FromDate = string.IsNullOrWhiteSpace(trip.TripFrom) ? default : new DateTimeHandler(trip.TripFrom).Date;
            ToDate = string.IsNullOrWhiteSpace(trip.TripTo) ? default : new DateTimeHandler(trip.TripTo).Date;
            // This text is the shared fallback for pickup and drop-off when their address details
            // are blank. With no Address it is an empty string.
            var areaCity = trip.Address == null ? string.Empty : $"{trip.Address.AreaName}, {trip.Address.CityName}";
            PickupValue = !string.IsNullOrWhiteSpace(trip.PickUp?.AddressDetails) ? trip.PickUp.AddressDetails : areaCity;
            DropOffValue = !string.IsNullOrWhiteSpace(trip.DropOff?.AddressDetails) ? trip.DropOff.AddressDetails : areaCity;
            TotalAmount = trip.OwnerTotalAmount;
            TripVehicleRate = trip.VehicleSummary?.VehicleAverageRate ?? 0;
            // Measured against the clock at construction. Example: 2.3 days left gives Ceiling = 3
            // in the days text, and 5.6 hours left gives Round = 6 in the hours text. A past or
            // default ToDate makes the span negative, and Max clamps the hours to 0.
            var remaining = ToDate - DateTime.Now;
            ToTripDuration = remaining.TotalDays >= 1
                ? string.Format(AppResource.days ?? string.Empty, Math.Ceiling(remaining.TotalDays))
                : string.Format(AppResource.baseHours ?? string.Empty, Math.Max(0, Math.Round(remaining.TotalHours)));
        }
    }
}
