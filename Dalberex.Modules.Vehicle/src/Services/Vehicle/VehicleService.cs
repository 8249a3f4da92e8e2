/*
 * Maps each vehicle, lookup, rating, insurance and favourites operation onto a single request
 * through the injected IDataService, so callers get a BaseResponse without building routes
 * themselves. Most members forward at once, choosing Get for reads and Post or Put for writes, and
 * passing their arguments either as the body or as an anonymous object of named values. Vehicle
 * routes use BaseServiceName, while profile, country, contact and review routes name "identity"
 * directly, and settings use "vehicle/configurations". Two members do more:
 * GetBrowseFilteredVehicles briefly rewrites one filter field around its request, and
 * UpdateAllVehiclesTripPreferences chains GetMyVehicles, UpdateTripPreferences and UpdateSchedule
 * for each published vehicle.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.HelpCenter;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.BaseVehicle;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using PriceCategory = Dalberex.Modules.Identity.Models.PriceCategory;
using UpdateNationalId = Dalberex.Modules.Identity.Models.UpdateNationalId;
using AutoCareInspection = Dalberex.Modules.Vehicle.Models.AddVehicle.AutoCareInspection;
using Insurance = Dalberex.Common.Models.MyVehicle.Insurance;

#endregion


namespace Dalberex.Modules.Vehicle.Services.Vehicle
{
    /// <summary>
    /// Holds no state of its own beyond what BaseService keeps, so one instance can serve any
    /// number of calls.
    /// </summary>
    public class VehicleService : BaseService, IVehicleService
    {
        /// <summary>
        /// Passes "vehicle" to BaseService along with the data service, and the vehicle routes
        /// below read BaseServiceName for their service segment.
        /// </summary>
        public VehicleService(IDataService dataService) : base(dataService, "vehicle")
        {
        }



        public Task<BaseResponse<string>> AddVehicle(AddVehicle myVehicle)
        {
            // The request body is the whole AddVehicle model, and the server's reply is typed as a
            // string.
            return DataService.Post<string>(BaseServiceName, "add", myVehicle);
        }

        public Task<BaseResponse<List<MyVehicle>>> GetMyVehicles()
        {
            // Like GetRecommendedPrice, GetVehicleTierMinimumDailyRate, GetInsuranceDocument,
            // GetVehiclePrice and GetFavoriteCars, this read passes DataSource.LocalStorage as its
            // last argument, which other reads here leave out.
            return DataService.Get<List<MyVehicle>>(BaseServiceName, "my_vehicles", null, null, false,
                DataSource.LocalStorage);
        }


        public Task<BaseResponse<List<BaseMake>>> GetVehicleMakes(bool? makesWithCarsOnly,
            string countryCode = null, bool? eligibleOnly = null)
        {
            // The three optional filters go as named members of one anonymous object, so the
            // member names must match what the "makes" route expects.
            return DataService.Get<List<BaseMake>>(BaseServiceName, "makes",
                new {eligibleOnly, makesWithCarsOnly, countryCode});
        }

        public Task<BaseResponse<List<string>>> GetVehicleYears()
        {
            return DataService.Get<List<string>>(BaseServiceName, "years");
        }

        public Task<BaseResponse<List<MakeModels>>> GetVehicleModels(string makeCode, string year = null,
            bool? getAllModels = null)
        {
            // Reads one make's models with a Get; the overload taking a list of make codes uses a
            // Post to "all_models" instead.
            return DataService.Get<List<MakeModels>>(BaseServiceName, "models",
                new {makeCode, year, getAllModels});
        }


        public Task<BaseResponse<Specs>> GetVehicleSpecs()
        {
            return DataService.Get<Specs>(BaseServiceName, "specs");
        }

        public Task<BaseResponse<RecommendedPrice>> GetRecommendedPrice(string modelCode, int year, int cc,
            string odometerRangeCode)
        {
            // The four pricing inputs go as one anonymous object whose member names are the
            // parameter names, so renaming a parameter changes the request.
            return DataService.Get<RecommendedPrice>(BaseServiceName, "recommended_price",
                new {modelCode, year, cc, odometerRangeCode}, null, true, DataSource.LocalStorage);
        }

        public Task<BaseResponse<double>> GetVehicleTierMinimumDailyRate(string makeCode, string modelCode)
        {
            return DataService.Get<double>(BaseServiceName, "vehicle_tier_minimum_daily_rate",
                new {makeCode, modelCode}, null, true, DataSource.LocalStorage);
        }


        /// <summary>
        /// Sends the vehicle code together with the wanted flag, so the same call can both publish
        /// and unpublish.
        /// </summary>
        public Task<BaseResponse<bool>> PublishVehicle(string vehicleCode, bool isPublished)
        {
            return DataService.Post<bool>(BaseServiceName, "publish", new {vehicleCode, isPublished});
        }

        public Task<BaseResponse<bool>> ContactUs(string from, string subject, string body)
        {
            // Builds the contact body from three loose strings; the overload taking a ContactUs
            // model posts to the same identity route.
            return DataService.Post<bool>("identity", "contact_us", new {from, subject, body});
        }

        public Task<BaseResponse<VehicleFilterResult>> GetBrowseVehicles(BrowseCriteria browseCriteria)
        {
            return DataService.Post<VehicleFilterResult>(BaseServiceName, "browse", browseCriteria);
        }

        /// <summary>
        /// Changes the caller's filter object for the length of the request and then puts it back,
        /// so the caller sees its own value again once the await finishes.
        /// </summary>
        public async Task<BaseResponse<VehicleFilterResult>> GetBrowseFilteredVehicles(VehicleSearchFilters browseCriteria)
        {
            var originalTransmissionTypeValue = browseCriteria.TransmissionType;
            
            // A Default transmission is sent as Both, so the server gets a concrete choice; any
            // other value goes out unchanged and is left as it is.
            if (originalTransmissionTypeValue == TransmissionType.Default)
            {
                browseCriteria.TransmissionType = TransmissionType.Both;
            }

            var response = await DataService.Post<VehicleFilterResult>(BaseServiceName, "filter", browseCriteria);
            
            // Checks the saved value rather than the current field, because the field now reads
            // Both and would no longer match Default.
            if (originalTransmissionTypeValue == TransmissionType.Default)
            {
                // Example: the caller passes Default, the request carries Both, and after the
                // response the object holds Default again, so a screen bound to it keeps showing
                // its default choice.
                browseCriteria.TransmissionType = originalTransmissionTypeValue;
            }
            
            return response;
        }

        public Task<BaseResponse<VehicleFilterResult>> GetSearchVehicles(SearchCriteria searchCriteria)
        {
            // Posts the whole SearchCriteria to "geo_search", whereas browse and filter use their
            // own criteria types and routes.
            return DataService.Post<VehicleFilterResult>(BaseServiceName, "geo_search", searchCriteria);
        }

        public Task<BaseResponse<BrowseVehicleDetails>> GetVehiclesDetails(string vehicleCode, string bookingFrom = null,
            string bookingTo = null)
        {
            // The booking dates are optional and left null when not given, and they travel with
            // the vehicle code in one anonymous object.
            return DataService.Get<BrowseVehicleDetails>(BaseServiceName, "vehicle_details",
                new {vehicleCode, bookingFrom, bookingTo});
        }
        
        public Task<BaseResponse<bool>> UpdateVehicleLicense(EditLicense license)
        {
            return DataService.Post<bool>(BaseServiceName, "update_vehicle_license", license);
        }

        public Task<BaseResponse<bool>> UpdateTripPreferences(TripPreferences tripPreferences)
        {
            return DataService.Post<bool>(BaseServiceName, "update_trip_preferences", tripPreferences);
        }

        public Task<BaseResponse<bool>> UpdateAutoCareInspection(AutoCareInspection autoCareInspection)
        {
            return DataService.Post<bool>(BaseServiceName, "update_auto_care_inspection", autoCareInspection);
        }

        public Task<BaseResponse<bool>> UpdateSchedule(AddSchedule schedule)
        {
            return DataService.Post<bool>(BaseServiceName, "update_schedule", schedule);
        }

        public Task<BaseResponse<bool>> UpdateNationalId(UpdateNationalId nationalId)
        {
            // Goes to the identity service, not the vehicle one, though it sits with the other
            // update calls.
            return DataService.Post<bool>("identity", "update_national_id", nationalId);
        }

        public Task<BaseResponse<OwnerVehicle>> GetOwnerVehicles(string userId)
        {
            // The user id is the only query value; the result is one OwnerVehicle object, not a
            // list.
            return DataService.Get<OwnerVehicle>(BaseServiceName, "user_vehicles", new {userId});
        }

        public Task<BaseResponse<OwnerProfile>> GetOwnerData(string userId)
        {
            return DataService.Get<OwnerProfile>("identity", "owner_profile", new {userId});
        }

        public Task<BaseResponse<DriverProfile>> GetDriverData(string userId)
        {
            return DataService.Get<DriverProfile>("identity", "driver_profile", new {userId});
        }

        public Task<BaseResponse<bool>> EditVehicle(EditVehicle myVehicle)
        {
            return DataService.Post<bool>(BaseServiceName, "edit", myVehicle);
        }

        public Task<BaseResponse<bool>> DeleteVehicle(string vehicleCode)
        {
            return DataService.Post<bool>(BaseServiceName, "delete", new {vehicleCode});
        }

        public Task<BaseResponse<List<PriceCategory>>> GetPriceCategories()
        {
            // Passes DataSource.WebApi where other reads pass their parameter object, and
            // DataSource.LocalStorage as the last argument; GetSettings and GetInsuranceFaqList
            // use the same pattern.
            return DataService.Get<List<PriceCategory>>(BaseServiceName, "price_categories",
                DataSource.WebApi, null, true, DataSource.LocalStorage);
        }


        public Task<BaseResponse<bool>> DriverRateVehicle(DriverRateVehicle rateVehicle)
        {
            return DataService.Post<bool>(BaseServiceName, "driver_rate_vehicle", rateVehicle);
        }

        public Task<BaseResponse<bool>> RateReviewUser(ReviewUser reviewUser)
        {
            // Passes one extra response code through expectedResponses, which no other call in
            // this class does.
            return DataService.Post<bool>("identity", "rate_review_user", reviewUser,
                  expectedResponses: new List<int> {14});
        }

        public Task<BaseResponse<List<Setting>>> GetSettings()
        {
            // Builds the service segment from "vehicle" plus "/configurations" instead of using
            // BaseServiceName alone.
            return DataService.Get<List<Setting>>("vehicle" + "/configurations", "settings", DataSource.WebApi,
                null, true, DataSource.LocalStorage);
        }

        public Task<BaseResponse<RatingAndReview>> GetRevieweeRatingsAndReviews(RatingCriteria ratingCriteria)
        {
            return DataService.Post<RatingAndReview>("identity", "reviewee_ratings_and_reviews", ratingCriteria);
        }

        public Task<BaseResponse<VehicleReviews>> GetVehicleRatingsAndReviews(
            VehicleRatingCriteria vehicleRatingCriteria)
        {
            return DataService.Post<VehicleReviews>(BaseServiceName, "vehicle_ratings_and_reviews", vehicleRatingCriteria);
        }

        public Task<BaseResponse<bool>> ContactUs(ContactUs contactUs)
        {
            return DataService.Post<bool>("identity", "contact_us", contactUs);
        }

        public Task<BaseResponse<List<Country>>> GetCountries(bool? countriesWithCarsOnly, bool? citiesWithCarsOnly)
        {
            return DataService.Get<List<Country>>("identity", "countries",
                                    new {countriesWithCarsOnly, citiesWithCarsOnly});
        }

        /// <summary>
        /// Calls are awaited one after another, one vehicle at a time, and the BaseResponse of each
        /// update is discarded, so a failed update does not stop the loop or reach the caller.
        /// </summary>
        public async Task UpdateAllVehiclesTripPreferences(TripPreferences tripPreferences)
        {
            var vehicles = await GetMyVehicles();
            // Only vehicles whose IsPublished is true are touched; unpublished ones keep their
            // current preferences and schedule.
            foreach (var vehicle in vehicles.Data.Where(x => x.IsPublished))
            {
                // The caller's TripPreferences object is reused and overwritten on each pass, so
                // after the loop it holds the code and daily rate of the last published vehicle.
                tripPreferences.VehicleCode = vehicle.VehicleCode;
                // Each vehicle keeps its own daily rate while every other shared preference is
                // copied from the caller's object.
                tripPreferences.DailyRate = vehicle.TripPreferences.DailyRate;

                // Read once per vehicle before both requests, so the schedule window starts at the
                // same moment for its start and end dates.
                var now = System.DateTime.Now;
                await UpdateTripPreferences(tripPreferences);

                // Each vehicle is given a single custom period with ScheduleType.Always, replacing
                // it through the update_schedule route.
                await UpdateSchedule(new AddSchedule
                {
                    VehicleCode = vehicle.VehicleCode,
                    CustomSchedulePeriods = new List<CustomSchedulePeriods>
                    {
                        new CustomSchedulePeriods
                        {
                            // The window runs from now to now plus 365 days, so a vehicle updated
                            // at noon gets a period ending at noon one year later.
                            FromDate = new DateTimeHandler(now).Value,
                            ToDate = new DateTimeHandler(now.AddDays(365)).Value
                        }
                    },
                    ScheduleType = (short)ScheduleType.Always
                });
            }
        }
        
        public Task<BaseResponse<List<VehicleModel>>> GetVehicleModels(List<string> makeCodes)
        {
            // The list of make codes goes as the request body, which is why this lookup is a Post.
            return DataService.Post<List<VehicleModel>>(BaseServiceName, "all_models", makeCodes);
        }

        public Task<BaseResponse<bool>> UpdateVehicleInsurance(EditInsurance editInsurance)
        {
            return DataService.Post<bool>(BaseServiceName, "update_vehicle_insurance", editInsurance);
        }

        public Task<BaseResponse<List<Models.Booking.InsuranceRevenuePackage>>> GetInsurancePackages(string vehicleCode)
        {
            // Returns a list of the Booking model's InsuranceRevenuePackage, named in full because
            // the name is not brought in by a using.
            return DataService.Get<List<Models.Booking.InsuranceRevenuePackage>>(BaseServiceName, "insurance_packages", new {vehicleCode});
        }

        public Task<BaseResponse<Insurance>> GetInsuranceDocument(string vehicleCode)
        {
            return DataService.Get<Insurance>(BaseServiceName, "get_insurance_document", new {vehicleCode}, null,
                false, DataSource.LocalStorage);
        }

        public Task<BaseResponse<List<VehicleType>>> GetVehiclesTypes()
        {
            return DataService.Get<List<VehicleType>>(BaseServiceName, "vehicle_types/iconed");
        }

        public Task<BaseResponse<PriceRange>> GetVehiclePrice(string vehicleCode)
        {
            return DataService.Get<PriceRange>(BaseServiceName,"pricing_range",new {vehicleCode}, null, false,
                DataSource.LocalStorage);
        }

        public async Task<BaseResponse<List<DeliveryTier>>> GetDeliveryExamples()
        {
            // Awaits and returns the response unchanged, giving the same result as returning the
            // task directly.
            var response = await DataService.Get<List<DeliveryTier>>(BaseServiceName,"distance_earnings_example");
            return response;
        }

        public Task<BaseResponse<List<KmPackage>>> GetKmPackages(string vehicleCode, string dateFrom, string dateTo)
        {
            return DataService.Get<List<KmPackage>>(BaseServiceName,"get_km_packages",new {vehicleCode, dateFrom,dateTo });
        }

        public Task<BaseResponse<string>> AddBaseVehicle(BaseVehicle baseVehicle)
        {
            // Starts the partial add flow with a Post, while the later add_vehicle_* steps below
            // send Put requests to their own routes.
            return DataService.Post<string>(BaseServiceName, "add_vehicle_details", baseVehicle);
        }

        public Task<BaseResponse<string>> AddVehicleDeliveryAndLocation(VehicleAddress vehicleAddress)
        {
            return DataService.Put<string>(BaseServiceName, "add_vehicle_address", vehicleAddress);
        }

        public Task<BaseResponse<string>> AddVehicleFeatures(VehicleFeatures vehicleFeatures)
        {
            return DataService.Put<string>(BaseServiceName, "add_vehicle_features", vehicleFeatures);
        }

        public Task<BaseResponse<string>> AddVehicleImages(VehicleImages vehicleImages)
        {
            return DataService.Put<string>(BaseServiceName, "add_vehicle_images", vehicleImages);
        }

        public Task<BaseResponse<string>> AddVehicleLicense(CarLicense carLicense)
        {
            return DataService.Put<string>(BaseServiceName, "add_vehicle_license", carLicense);
        }

        public Task<BaseResponse<string>> AddVehicleInsurance(AddPartialInsurance editInsurance)
        {
            return DataService.Put<string>(BaseServiceName, "add_vehicle_insurance", editInsurance);
        }

        public Task<BaseResponse<string>> AddVehiclePricing(TripPreferences tripPreferences)
        {
            // Reuses TripPreferences, the same model type that UpdateTripPreferences sends, but to
            // the add_vehicle_pricing route.
            return DataService.Put<string>(BaseServiceName, "add_vehicle_pricing", tripPreferences);
        }

        public Task<BaseResponse<QuestionAndAnswer[]>> GetInsuranceFaqList()
        {
            return DataService.Get<QuestionAndAnswer[]>(BaseServiceName,"Insurance_faq_list",DataSource.WebApi, null,
                true, DataSource.LocalStorage);
        }

        public Task<BaseResponse<uint>> GetVehicleKmLimit(string vehicleCode)
        {
            // The limit comes back as an unsigned integer, so the server's value cannot be
            // negative once read.
            return DataService.Get<uint>(BaseServiceName, "get_vehicle_km_limit", new {vehicleCode});
        }

        public Task<BaseResponse<bool>> ToggleUserFavoriteCar(string vehicleCode)
        {
            // Puts the vehicle code in the route path with no body, unlike FavoriteUnfavorite,
            // which sends the code as an object.
            return DataService.Post<bool>(BaseServiceName,$"toggle_user_favourite_car/{vehicleCode}");
        }

        public Task<BaseResponse<bool>> FavoriteUnfavorite(string vehicleCode)
        {
            return DataService.Post<bool>(BaseServiceName,"favourite_unfavourite", new {vehicleCode});
        }

        public Task<BaseResponse<VehicleFilterResult>> GetFavoriteCars()
        {
            // Returns a VehicleFilterResult, the same shape that browse, filter and geo search
            // return.
            return DataService.Get<VehicleFilterResult>(BaseServiceName,"get_favourite_cars", null, null, false,
                DataSource.LocalStorage);
        }
    }
}
