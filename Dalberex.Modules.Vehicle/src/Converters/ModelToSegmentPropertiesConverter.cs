/*
 * Turns vehicle-module models (trips, booking requests, rejections, vehicle summaries and search
 * filters) into Segment Properties dictionaries whose keys are readable event property names.
 * Public builders create a fresh Properties on each call and pass it to private Add...IfAvailable
 * helpers. Those helpers write a key only when the source value is present and non-blank, so
 * absent data leaves no key at all instead of a null entry. Dates go through DateTimeHandler with
 * DateFormat.DateOnly before being stored, and booking durations come from the Date values of the
 * two handlers. The class holds no state; the only ordering that matters is inside each builder,
 * where helpers that use Add rather than TryAdd must not meet a key that is already written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Converters;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.SimilarVehicles;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using EnumsNET;
using Segment.Model;
using Syncfusion.SfCalendar.XForms;
using Dalberex.Common.Models.Booking;
using SelectionRange = Syncfusion.SfCalendar.XForms.SelectionRange;

namespace Dalberex.Modules.Vehicle.Converters
{
    internal static class ModelToSegmentPropertiesConverter
    {
        public static Properties GetUserDataProperties(UserSettings userSettings)
        {
            // Calls the shared converter through its qualified namespace path; written
            // unqualified, the name would bind to this class and the method would call itself
            // without end.
            return Common.Converters.ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings);
        }

        /// <summary>
        /// Both date keys hold the DateOnly-formatted text of the trip bounds; the total comes from
        /// OwnerTotalAmount and the two contact keys take the values of DriverName and
        /// DriverPhoneNumber.
        /// </summary>
        public static Properties GetOwnerDetailsProperties(OwnerTripDetails ownerTripDetails)
        {
            var segmentProperties = new Properties
            {
                {"Trip From", new DateTimeHandler(ownerTripDetails.TripFrom, DateFormat.DateOnly).Value},
                {"Trip To", new DateTimeHandler(ownerTripDetails.TripTo, DateFormat.DateOnly).Value},
                {"Booking Code", ownerTripDetails.BookingCode},
                {"Trip Code", ownerTripDetails.TripCode},
                {"Total Price", ownerTripDetails.OwnerTotalAmount},
                {"Owner Name", ownerTripDetails.DriverName},
                {"Owner Phone Number", ownerTripDetails.DriverPhoneNumber}
            };

            return segmentProperties;
        }

        /// <summary>
        /// Driver-side counterpart of the owner trip builder with the same seven keys; the total is
        /// DriverTotalAmount and the contact keys read the owner's name and phone.
        /// </summary>
        public static Properties GetTripDetailsProperties(DriverTripDetails driverTripDetails)
        {
            var segmentProperties = new Properties
            {
                {"Trip From", new DateTimeHandler(driverTripDetails.TripFrom, DateFormat.DateOnly).Value},
                {"Trip To", new DateTimeHandler(driverTripDetails.TripTo, DateFormat.DateOnly).Value},
                {"Booking Code", driverTripDetails.BookingCode},
                {"Trip Code", driverTripDetails.TripCode},
                {"Total Price", driverTripDetails.DriverTotalAmount},
                {"Owner Name", driverTripDetails.OwnerName},
                {"Owner Phone Number", driverTripDetails.OwnerPhoneNumber}
            };
            return segmentProperties;
        }

        internal static Properties GetRejectedBookingRequestProperties(BookingOwner contextSelectedBooking,
            RejectBooking rejectBooking)
        {
            // Each handler is kept in a local because it is used twice: its formatted Value is
            // stored, and its Date feeds the duration.
            var bookFromDateTimeHandler = new DateTimeHandler(contextSelectedBooking.BookFrom, DateFormat.DateOnly);
            var bookToDateTimeHandler = new DateTimeHandler(contextSelectedBooking.BookTo, DateFormat.DateOnly);

            // Duration is the span in days between the two Date values, rounded to one decimal
            // with midpoints away from zero: a gap of 2 days 6 hours gives TotalDays 2.25, stored
            // as 2.3, and a BookTo earlier than BookFrom yields a negative number. Price falls
            // back to 0 when either VehicleSummary or TripPreferences is null.
            var segmentProperties = new Properties
            {
                {"Book From", bookFromDateTimeHandler.Value},
                {"Book To", bookToDateTimeHandler.Value},
                {
                    "Duration",
                    Math.Round((bookToDateTimeHandler.Date - bookFromDateTimeHandler.Date).TotalDays, 1,
                        MidpointRounding.AwayFromZero)
                },
                {"Price", contextSelectedBooking.VehicleSummary?.TripPreferences?.TotalDailyRate ?? 0},
                {"Booking Code", contextSelectedBooking.BookingCode},
                {"Total Price", contextSelectedBooking.TotalEarnings},
                {"Driver Name", contextSelectedBooking.DriverName},
                {"Driver Phone Number", contextSelectedBooking.DriverPhoneNumber},
                {"Rejection Reason Type", rejectBooking.RejectionReason.Type.AsString(EnumFormat.Description)},
            };

            // Runs after the initializer, which already reads RejectionReason.Type, so
            // RejectionReason must be non-null. An unrecognised type or system code throws here,
            // and the caller then receives no properties at all.
            AddRejectionReasonPropertiesIfAvailable(segmentProperties, rejectBooking.RejectionReason);

            return segmentProperties;
        }

        /// <summary>
        /// Resolves the reason label from the rejection type. System-defined reasons map one of
        /// three fixed codes to a short label, and user-defined ones prefix the free text with
        /// "Other - ", so a null text gives just "Other - ". Takes Dict so that it accepts the
        /// Properties built by the caller.
        /// </summary>
        private static void AddRejectionReasonPropertiesIfAvailable(Dict resultProperties,
            BookingRejectionReason rejectBookingRejectionReason)
        {
            string reason;
            switch (rejectBookingRejectionReason.Type)
            {
                case RejectionType.SystemDefined:
                    // Any code outside the three listed arms throws ArgumentOutOfRangeException
                    // instead of recording an unknown label.
                    reason = rejectBookingRejectionReason.SystemDefinedReasonCode switch
                    {
                        "BRR-1234" => "Availability",
                        "BRR-1235" => "Rental Period",
                        "BRR-1236" => "Rental Rate",
                        _ => throw new ArgumentOutOfRangeException()
                    };
                    break;
                case RejectionType.UserDefined:
                    reason = "Other - " + rejectBookingRejectionReason.UserDefinedReason;
                    break;
                default:
                    // Enum values other than the two handled also throw, so reason is always
                    // assigned before the TryAdd below.
                    throw new ArgumentOutOfRangeException();
            }

            // TryAdd keeps any existing "Rejection Reason" entry; on the freshly built dictionary
            // the key is new, so it is written.
            resultProperties.TryAdd("Rejection Reason", reason);
        }

        /// <summary>
        /// Has the same dates, duration, code, total and contact keys as the rejection builder, but
        /// no Price and no rejection data, so no reason-code lookup can throw here.
        /// </summary>
        internal static Properties GetAcceptedBookingRequestProperties(BookingOwner contextSelectedBooking)
        {
            var bookFromDateTimeHandler = new DateTimeHandler(contextSelectedBooking.BookFrom, DateFormat.DateOnly);
            var bookToDateTimeHandler = new DateTimeHandler(contextSelectedBooking.BookTo, DateFormat.DateOnly);

            var segmentProperties = new Properties
            {
                {"Book From", bookFromDateTimeHandler.Value},
                {"Book To", bookToDateTimeHandler.Value},
                {
                    "Duration",
                    Math.Round((bookToDateTimeHandler.Date - bookFromDateTimeHandler.Date).TotalDays, 1,
                        MidpointRounding.AwayFromZero)
                },
                {"Booking Code", contextSelectedBooking.BookingCode},
                {"Total Price", contextSelectedBooking.TotalEarnings},
                {"Driver Name", contextSelectedBooking.DriverName},
                {"Driver Phone Number", contextSelectedBooking.DriverPhoneNumber}
            };

            return segmentProperties;
        }

        /// <summary>
        /// Builds the booking event from the submitted command, the total computed by the caller
        /// and the server response; vehicle keys are appended afterwards when vehicleDetails is
        /// given.
        /// </summary>
        internal static Properties GetBookingRequestProperties(BookCommand addBook, double totalCarRental,
            BookingDetails responseData, BrowseVehicleDetails vehicleDetails)
        {
            var bookFromDateTimeHandler = new DateTimeHandler(addBook.BookFrom, DateFormat.DateOnly);
            var bookToDateTimeHandler = new DateTimeHandler(addBook.BookTo, DateFormat.DateOnly);

            // Booking Code is the first entry of responseData.Codes, or null when responseData is
            // null or the list is empty; a non-null response with a null Codes list throws.
            var segmentProperties = new Properties
            {
                {"Book From", bookFromDateTimeHandler.Value},
                {"Book To", bookToDateTimeHandler.Value},
                {
                    "Duration",
                    Math.Round((bookToDateTimeHandler.Date - bookFromDateTimeHandler.Date).TotalDays, 1,
                        MidpointRounding.AwayFromZero)
                },
                {"Booking Code", responseData?.Codes.FirstOrDefault()},
                {"Total Price", totalCarRental}
            };

            // Called last so the fixed keys are already in place; the helper only adds Make, Model
            // and Year, which none of the fixed keys share.
            AddCarPropertiesIfAvailable(vehicleDetails, segmentProperties);

            return segmentProperties;
        }

        /// <summary>
        /// Similar-vehicle variant with no booking code; the static type of the argument selects
        /// the AddCarPropertiesIfAvailable overload that takes SimilarVehicle.
        /// </summary>
        internal static Properties GetSimilarCarsBookingRequestProperties(BookCommand addBook, double totalCarRental,
            SimilarVehicle vehicleDetails)
        {
            var bookFromDateTimeHandler = new DateTimeHandler(addBook.BookFrom, DateFormat.DateOnly);
            var bookToDateTimeHandler = new DateTimeHandler(addBook.BookTo, DateFormat.DateOnly);

            var segmentProperties = new Properties
            {
                {"Book From", bookFromDateTimeHandler.Value},
                {"Book To", bookToDateTimeHandler.Value},
                {
                    "Duration",
                    Math.Round((bookToDateTimeHandler.Date - bookFromDateTimeHandler.Date).TotalDays, 1,
                        MidpointRounding.AwayFromZero)
                },
                {"Total Price", totalCarRental}
            };

            AddCarPropertiesIfAvailable(vehicleDetails, segmentProperties);

            return segmentProperties;
        }

        /// <summary>
        /// A null vehicle adds nothing. Make and Model names are written only when non-blank, and a
        /// null Make or Model object counts as blank. Year is written whatever ManufactureYear
        /// holds.
        /// </summary>
        private static void AddCarPropertiesIfAvailable(BrowseVehicleDetails vehicleDetails, Properties resultProperties)
        {
            if (vehicleDetails == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(vehicleDetails.Make?.Name))
            {
                resultProperties.TryAdd("Make", vehicleDetails.Make.Name);
            }

            if (!string.IsNullOrWhiteSpace(vehicleDetails.Model?.Name))
            {
                resultProperties.TryAdd("Model", vehicleDetails.Model.Name);
            }

            resultProperties.TryAdd("Year", vehicleDetails.ManufactureYear);
        }

        /// <summary>
        /// Follows the same rules as the BrowseVehicleDetails overload, but Make and Model are
        /// plain strings on SimilarVehicle, so the blank checks apply to them directly.
        /// </summary>
        private static void AddCarPropertiesIfAvailable(SimilarVehicle vehicleDetails, Properties resultProperties)
        {
            if (vehicleDetails == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(vehicleDetails.Make))
            {
                resultProperties.TryAdd("Make", vehicleDetails.Make);
            }

            if (!string.IsNullOrWhiteSpace(vehicleDetails.Model))
            {
                resultProperties.TryAdd("Model", vehicleDetails.Model);
            }

            resultProperties.TryAdd("Year", vehicleDetails.Year);
        }

        /// <summary>
        /// Collects whichever filter values are set, using the optional lookup lists to turn model
        /// and make codes into names. vehicleSearchFilters must be non-null, because its
        /// CurrentLocation is read on the first call, before any null-conditional access below.
        /// </summary>
        internal static Properties GetSearchFilterProperties(VehicleSearchFilters vehicleSearchFilters,
            IEnumerable<Area> areas = null, IEnumerable<City> cities = null, IEnumerable<BaseModel> models = null,
            IEnumerable<BaseMake> makes = null)
        {
            var resultProperties = new Properties();

            // Runs first, on an empty dictionary, because the location helper uses Add and would
            // throw on an existing "Location" key.
            AddLocationIfAvailable(vehicleSearchFilters.CurrentLocation, resultProperties);
            AddPriceRangeIfAvailable(vehicleSearchFilters.PriceRange, resultProperties);
            AddModelIfAvailable(vehicleSearchFilters?.ModelCodes, resultProperties, models);
            AddMakeIfAvailable(vehicleSearchFilters?.MakeCodes, resultProperties, makes);
            // The whole filter object is passed so that the helper can read both year bounds.
            AddDatesAndYearsIfAvailable(vehicleSearchFilters, resultProperties);
            AddTransmissionTypeIfAvailable(vehicleSearchFilters?.TransmissionType, resultProperties);

            // The flexible-search flag is always recorded, whether true or false.
            resultProperties.TryAdd("Is Flexible Search", vehicleSearchFilters.FlexibleSearch);

            // Kept last. It uses Add, and no earlier helper writes "Start Date" or "End Date", so
            // no duplicate-key exception arises.
            AddBookingDatesIfAvailable(vehicleSearchFilters.BookingDates, resultProperties);

            return resultProperties;
        }

        /// <summary>
        /// Each bound is added on its own: a filter with only a start date records just "Start
        /// Date", and a null BookingDate records nothing.
        /// </summary>
        private static void AddBookingDatesIfAvailable(BookingDate bookingDates, Properties resultProperties)
        {
            if (bookingDates == null)
            {
                return;
            }

            if (bookingDates.StartDate.HasValue)
            {
                resultProperties.Add("Start Date",
                new DateTimeHandler(bookingDates.StartDate.Value, DateFormat.DateOnly).Value);
            }

            if (bookingDates.EndDate.HasValue)
            {
                resultProperties.Add("End Date",
                new DateTimeHandler(bookingDates.EndDate.Value, DateFormat.DateOnly).Value);
            }
        }

        /// <summary>
        /// Returns a new dictionary with both calendar bounds in DateOnly form; bookingDates must
        /// be non-null, since both of its properties are read unconditionally.
        /// </summary>
        internal static Properties AddSearchBookingDates(SelectionRange bookingDates)
        {
            var segmentProperties = new Properties
            {
                {"Start Date", new DateTimeHandler(bookingDates.StartDate, DateFormat.DateOnly).Value},
                {"End Date", new DateTimeHandler(bookingDates.EndDate, DateFormat.DateOnly).Value}
            };
            return segmentProperties;
        }

        /// <summary>
        /// Stores the coordinates as a nested Properties under "Location", and a missing Lat or Lon
        /// becomes 0, so a position with only Lat 25.2 records Long 0. A null position adds
        /// nothing.
        /// </summary>
        private static void AddLocationIfAvailable(Position location, Dict resultProperties)
        {
            if (location != null)
            {
                var locationSegmentProperties = new Properties
                {
                    {"Lat", location.Lat ?? 0},
                    {"Long", location.Lon ?? 0}
                };

                resultProperties.Add("Location", locationSegmentProperties);
            }
        }

        /// <summary>
        /// Maps summary fields straight to five keys with no null or blank filtering, so every key
        /// is present even when its value is null.
        /// </summary>
        internal static Properties GetVehicleSummaryDetails(VehicleSummary vehicleSummary)
        {
            var segmentProperties = new Properties
            {
                {"Code", vehicleSummary.Code},
                {"Model", vehicleSummary.Model},
                {"Make", vehicleSummary.Make},
                {"Price", vehicleSummary.TotalDailyRate},
                {"Year", vehicleSummary.TotalDailyRate}
            };

            return segmentProperties;
        }

        /// <summary>
        /// The type of the models argument is the only difference from the VehicleModel overload,
        /// and it decides which AddModelIfAvailable runs. BasicSearchFilter, LocationSearchCriteria
        /// and its GpsArea must be non-null, because the date-and-year and location helpers
        /// dereference them before any null-conditional access.
        /// </summary>
        internal static Properties GetSearchCriteriaProperties(BasicSearchCriteria searchCriteria,
            IEnumerable<Area> areas, IEnumerable<City> cities, IEnumerable<BaseModel> models,
            IEnumerable<BaseMake> makes)
        {
            var resultProperties = new Properties();

            // Dates and years are written first; the later helpers use TryAdd on different keys,
            // so this order does not change the result.
            AddDatesAndYearsIfAvailable(searchCriteria, resultProperties);
            AddLocationIfAvailable(searchCriteria, resultProperties);
            AddModelIfAvailable(searchCriteria.BasicSearchFilter?.ModelCodes, resultProperties, models);
            AddMakeIfAvailable(searchCriteria.BasicSearchFilter?.MakeCodes, resultProperties, makes);
            AddPriceRangeIfAvailable(searchCriteria.BasicSearchFilter.Price, resultProperties);
            resultProperties.TryAdd("Is Flexible Search", searchCriteria.FlexibleSearch);
            // Rating is recorded even when it is null or zero, unlike the values handled by the
            // filtering helpers.
            resultProperties.TryAdd("Rating", searchCriteria.BasicSearchFilter.Rating);
            AddTransmissionTypeIfAvailable(
                searchCriteria.BasicSearchFilter?.TransmissionType,
                resultProperties
            );

            AddAlredorInspectionStateIfAvailable(
                searchCriteria.BasicSearchFilter?.AlredorVerified,
                resultProperties
            );

            return resultProperties;
        }

        /// <summary>
        /// VehicleModel counterpart of the overload above. Here the models collection is required
        /// whenever non-blank model codes are present, because the matching helper does not
        /// null-check it.
        /// </summary>
        internal static Properties GetSearchCriteriaProperties(BasicSearchCriteria searchCriteria,
            IEnumerable<Area> areas, IEnumerable<City> cities, IEnumerable<VehicleModel> models,
            IEnumerable<BaseMake> makes)
        {
            var resultProperties = new Properties();

            AddDatesAndYearsIfAvailable(searchCriteria, resultProperties);
            AddLocationIfAvailable(searchCriteria, resultProperties);
            AddModelIfAvailable(searchCriteria.BasicSearchFilter?.ModelCodes, resultProperties, models);
            AddMakeIfAvailable(searchCriteria.BasicSearchFilter?.MakeCodes, resultProperties, makes);
            AddPriceRangeIfAvailable(searchCriteria.BasicSearchFilter.Price, resultProperties);
            resultProperties.TryAdd("Is Flexible Search", searchCriteria.FlexibleSearch);
            resultProperties.TryAdd("Rating", searchCriteria.BasicSearchFilter?.Rating);

            AddTransmissionTypeIfAvailable(
                searchCriteria.BasicSearchFilter?.TransmissionType,
                resultProperties
            );

            AddAlredorInspectionStateIfAvailable(
                searchCriteria.BasicSearchFilter?.AlredorVerified,
                resultProperties
            );

            return resultProperties;
        }

        /// <summary>
        /// A year is written only when it is greater than zero. For a nullable year, null fails the
        /// comparison, so 0, negatives and null are all skipped while 2015 is recorded.
        /// </summary>
        private static void AddDatesAndYearsIfAvailable(VehicleSearchFilters searchCriteria,
            Properties properties)
        {
            if (searchCriteria.YearFrom > 0 && searchCriteria.YearFrom is { })
            {
                properties.TryAdd("Year From", searchCriteria.YearFrom);
            }

            if (searchCriteria.YearTo > 0 && searchCriteria.YearTo is { })
            {
                properties.TryAdd("Year To", searchCriteria.YearTo);
            }
        }

        /// <summary>
        /// A date string goes through DateTimeHandler only when it is non-blank; a blank string or
        /// a null handler Value leaves the key out. Years follow the same greater-than-zero rule as
        /// the VehicleSearchFilters overload.
        /// </summary>
        private static void AddDatesAndYearsIfAvailable(BasicSearchCriteria searchCriteria,
            Properties properties)
        {
            var dateFrom = searchCriteria.DateFrom;
            var dateFromValue = !string.IsNullOrWhiteSpace(dateFrom)
                ? new DateTimeHandler(dateFrom, DateFormat.DateOnly).Value
                : null;

            if (dateFromValue is { })
            {
                properties.TryAdd("Date From", dateFromValue);
            }

            var dateTo = searchCriteria.DateTo;
            var dateToValue = !string.IsNullOrWhiteSpace(dateTo)
                ? new DateTimeHandler(dateTo, DateFormat.DateOnly).Value
                : null;

            if (dateToValue is { })
            {
                properties.TryAdd("Date To", dateToValue);
            }

            // BasicSearchFilter is read without a null check, so a null filter throws here.
            var yearFrom = searchCriteria.BasicSearchFilter.YearFrom;

            if (yearFrom > 0)
            {
                properties.TryAdd("Year From", yearFrom);
            }

            var yearTo = searchCriteria.BasicSearchFilter.YearTo;

            if (yearTo > 0)
            {
                properties.TryAdd("Year To", yearTo);
            }
        }

        /// <summary>
        /// Copies four address strings, each only when non-blank. LocationSearchCriteria and its
        /// GpsArea are read without null checks, so both must exist. The "Country" key holds
        /// CountrySubdivision.
        /// </summary>
        private static void AddLocationIfAvailable(BasicSearchCriteria searchCriteria, Properties properties)
        {
            var address = searchCriteria.LocationSearchCriteria.Address;

            if (!string.IsNullOrWhiteSpace(address))
            {
                properties.TryAdd("Address", address);
            }

            var addressDetail = searchCriteria.LocationSearchCriteria.GpsArea.AddressDetail;

            if (!string.IsNullOrWhiteSpace(addressDetail))
            {
                properties.TryAdd("Address Detail", addressDetail);
            }

            var country = searchCriteria.LocationSearchCriteria.GpsArea.CountrySubdivision;

            if (!string.IsNullOrWhiteSpace(country))
            {
                properties.TryAdd("Country", country);
            }

            var municipality = searchCriteria.LocationSearchCriteria.GpsArea.MunicipalitySubdivision;

            if (!string.IsNullOrWhiteSpace(municipality))
            {
                properties.TryAdd("Municipality", municipality);
            }
        }

        /// <summary>
        /// Translates selected model codes into display names through the lookup list, and empty
        /// input on either side or all-blank codes yields nothing. Example: codes ["M1"] against
        /// lookups M1 named "N1" and M2 named "N2" gives ["N1"]. Names keep the lookup order, and a
        /// blank name stays as long as at least one matched name is non-blank.
        /// </summary>
        private static void AddModelIfAvailable(List<string> modelCodes, Properties properties,
            IEnumerable<BaseModel> models)
        {
            string[] modelsValue;

            if (modelCodes is null
                || modelCodes.Count == 0
                || modelCodes.All(string.IsNullOrWhiteSpace)
                || models is null
                || !models.Any())
            {
                modelsValue = Array.Empty<string>();
            }
            else
            {
                modelsValue = models.Where(model => modelCodes.Contains(model.ModelCode))
                    .Select(model => model.Name)
                    .ToArray();

                // Discards the result when no lookup matched or every matched name is blank.
                if (modelsValue.Length is 0 || modelsValue.All(string.IsNullOrWhiteSpace))
                {
                    modelsValue = Array.Empty<string>();
                }
            }

            if (modelsValue.Length is not 0)
            {
                properties.TryAdd("Models", modelsValue);
            }
        }

        /// <summary>
        /// Reads ModelName instead of Name and accepts any ICollection of codes. Unlike the
        /// BaseModel version, models is not checked, so a null collection with non-blank codes
        /// throws from Where.
        /// </summary>
        private static void AddModelIfAvailable(ICollection<string> modelCodes, Properties properties,
            IEnumerable<VehicleModel> models)
        {
            string[] modelsValue;

            if (modelCodes is null
                || modelCodes.Count == 0
                || modelCodes.All(string.IsNullOrWhiteSpace))
            {
                modelsValue = Array.Empty<string>();
            }
            else
            {
                modelsValue = models
                    .Where(model => modelCodes.Contains(model.ModelCode))
                    .Select(model => model.ModelName)
                    .ToArray();

                if (modelsValue.Length is 0 || modelsValue.All(string.IsNullOrWhiteSpace))
                {
                    modelsValue = Array.Empty<string>();
                }
            }

            if (modelsValue.Length is not 0)
            {
                properties.TryAdd("Models", modelsValue);
            }
        }

        /// <summary>
        /// A null makes collection produces an empty array through the null-conditional chain.
        /// Blank names are dropped one at a time instead of rejecting the whole result, so only
        /// non-blank names are recorded.
        /// </summary>
        private static void AddMakeIfAvailable(List<string> makeCodes, Properties properties,
            IEnumerable<BaseMake> makes)
        {
            string[] makesValue;

            if (makeCodes is null
                || makeCodes.Count == 0
                || makeCodes.All(string.IsNullOrWhiteSpace))
            {
                makesValue = Array.Empty<string>();
            }
            else
            {
                makesValue = makes?
                    .Where(make => makeCodes.Contains(make.MakeCode))
                    .Where(make => !string.IsNullOrWhiteSpace(make?.Name))
                    .Select(make => make.Name)
                    .ToArray() ?? Array.Empty<string>();

                if (makesValue.Length is 0)
                {
                    makesValue = Array.Empty<string>();
                }
            }

            if (makesValue.Length is not 0)
            {
                properties.TryAdd("Makes", makesValue);
            }
        }

        /// <summary>
        /// Writes each price bound on its own: with From set and To null only "Price From" is
        /// recorded, and a null Price records nothing.
        /// </summary>
        private static void AddPriceRangeIfAvailable(Price price, Properties properties)
        {
            if (price is null)
            {
                return;
            }

            var priceFrom = price.From;

            if (priceFrom != null)
            {
                properties.TryAdd("Price From", priceFrom);
            }

            var priceTo = price.To;

            if (priceTo != null)
            {
                properties.TryAdd("Price To", priceTo);
            }
        }

        /// <summary>
        /// Stores the Description text of the enum as formatted by EnumsNET, not its numeric value;
        /// a null type adds nothing.
        /// </summary>
        private static void AddTransmissionTypeIfAvailable(TransmissionType? transmissionType, Properties properties)
        {
            if (transmissionType.HasValue)
            {
                properties.TryAdd("Transmission Type", transmissionType.Value.AsString(EnumFormat.Description));
            }
        }

        /// <summary>
        /// Only null is skipped; false is recorded under "Inspection State" just like true.
        /// </summary>
        private static void AddAlredorInspectionStateIfAvailable(bool? alredorInspection, Properties properties)
        {
            if (alredorInspection.HasValue)
            {
                properties.TryAdd("Inspection State", alredorInspection.Value);
            }
        }
    }
}
