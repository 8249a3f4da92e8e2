/*
 * Asynchronous contract for vehicle operations: adding a vehicle in one call or step by step,
 * editing, publishing and deleting it, lookups for makes, models, years, specs, prices, countries
 * and settings, browsing and searching listings, owner and driver profiles, ratings and reviews,
 * insurance, km packages and favorites. Every member but UpdateAllVehiclesTripPreferences returns
 * a Task of BaseResponse around its result. The aliases in the using list fix which namespace's
 * PriceCategory, UpdateNationalId, AutoCareInspection and Insurance types the signatures mean.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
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

namespace Dalberex.Modules.Vehicle.Services.Vehicle
{
    public interface IVehicleService
    {
        /// <summary>
        /// Submits the whole vehicle in one call and returns a string result.
        /// </summary>
        Task<BaseResponse<string>> AddVehicle(AddVehicle myVehicle);

        Task<BaseResponse<List<MyVehicle>>> GetMyVehicles();

        /// <summary>
        /// makesWithCarsOnly has no default and must be passed, even as null; countryCode and
        /// eligibleOnly are optional.
        /// </summary>
        Task<BaseResponse<List<BaseMake>>> GetVehicleMakes(bool? makesWithCarsOnly, string countryCode = null, bool? eligibleOnly = null);

        Task<BaseResponse<List<string>>> GetVehicleYears();

        /// <summary>
        /// Overload for one make code with optional year and getAllModels; the overload further
        /// down takes a list of make codes and returns VehicleModel items instead of MakeModels.
        /// </summary>
        Task<BaseResponse<List<MakeModels>>> GetVehicleModels(string makeCode, string year = null, bool? getAllModels = null);

        Task<BaseResponse<Specs>> GetVehicleSpecs();

        Task<BaseResponse<RecommendedPrice>> GetRecommendedPrice(string modelCode, int year, int cc, string odometerRangeCode);

        Task<BaseResponse<double>> GetVehicleTierMinimumDailyRate(string makeCode, string modelCode);

        Task<BaseResponse<bool>> PublishVehicle(string vehicleCode, bool isPublished);

        /// <summary>
        /// String overload of ContactUs; a second overload takes a ContactUs model.
        /// </summary>
        Task<BaseResponse<bool>> ContactUs(string from, string subject, string body);

        Task<BaseResponse<VehicleFilterResult>> GetBrowseVehicles(BrowseCriteria browseCriteria);

        Task<BaseResponse<VehicleFilterResult>> GetBrowseFilteredVehicles(VehicleSearchFilters browseCriteria);

        Task<BaseResponse<VehicleFilterResult>> GetSearchVehicles(SearchCriteria searchCriteria);

        /// <summary>
        /// bookingFrom and bookingTo are optional strings, null when omitted.
        /// </summary>
        Task<BaseResponse<BrowseVehicleDetails>> GetVehiclesDetails(string vehicleCode, string bookingFrom = null, string bookingTo = null);

        Task<BaseResponse<bool>> UpdateVehicleLicense(EditLicense license);

        Task<BaseResponse<bool>> UpdateTripPreferences(TripPreferences tripPreferences);

        Task<BaseResponse<bool>> UpdateAutoCareInspection(AutoCareInspection autoCareInspection);

        Task<BaseResponse<bool>> UpdateSchedule(AddSchedule schedule);

        Task<BaseResponse<bool>> UpdateNationalId(UpdateNationalId nationalId);

        Task<BaseResponse<OwnerVehicle>> GetOwnerVehicles(string userId);

        Task<BaseResponse<OwnerProfile>> GetOwnerData(string userId);

        Task<BaseResponse<DriverProfile>> GetDriverData(string userId);

        Task<BaseResponse<bool>> EditVehicle(EditVehicle myVehicle);

        Task<BaseResponse<bool>> DeleteVehicle(string vehicleCode);

        Task<BaseResponse<List<PriceCategory>>> GetPriceCategories();

        Task<BaseResponse<bool>> DriverRateVehicle(DriverRateVehicle rateVehicle);

        Task<BaseResponse<bool>> RateReviewUser(ReviewUser reviewUser);

        Task<BaseResponse<List<Setting>>> GetSettings();

        Task<BaseResponse<RatingAndReview>> GetRevieweeRatingsAndReviews(RatingCriteria ratingCriteria);

        Task<BaseResponse<VehicleReviews>> GetVehicleRatingsAndReviews( VehicleRatingCriteria vehicleRatingCriteria);

        Task<BaseResponse<bool>> ContactUs(ContactUs contactUs);

        /// <summary>
        /// Both filters are nullable yet have no defaults, so each call must pass them.
        /// </summary>
        Task<BaseResponse<List<Country>>> GetCountries(bool? countriesWithCarsOnly, bool? citiesWithCarsOnly);

        /// <summary>
        /// Returns a bare Task with no BaseResponse, so the caller gets no result or status back,
        /// only completion or an exception when awaited.
        /// </summary>
        Task UpdateAllVehiclesTripPreferences(TripPreferences tripPreferences);

        Task<BaseResponse<List<VehicleModel>>> GetVehicleModels(List<string> makeCodes);

        Task<BaseResponse<bool>> UpdateVehicleInsurance(EditInsurance editInsurance);

        Task<BaseResponse<Insurance>> GetInsuranceDocument(string vehicleCode);

        Task<BaseResponse<List<Models.Booking.InsuranceRevenuePackage>>> GetInsurancePackages(string vehicleCode);

        Task<BaseResponse<List<VehicleType>>> GetVehiclesTypes();

        Task<BaseResponse<PriceRange>> GetVehiclePrice(string vehicleCode);

        Task<BaseResponse<List<DeliveryTier>>> GetDeliveryExamples();

        /// <summary>
        /// dateFrom and dateTo are passed as strings, not DateTime values.
        /// </summary>
        Task<BaseResponse<List<KmPackage>>> GetKmPackages(string vehicleCode, string dateFrom, string dateTo);

        /// <summary>
        /// The Add members from here through AddVehiclePricing each send one part of a vehicle and
        /// each return a string.
        /// </summary>
        Task<BaseResponse<string>> AddBaseVehicle(BaseVehicle baseVehicle);

        Task<BaseResponse<string>> AddVehicleDeliveryAndLocation(VehicleAddress vehicleAddress);

        Task<BaseResponse<string>> AddVehicleFeatures(VehicleFeatures vehicleFeatures);

        Task<BaseResponse<string>> AddVehicleImages(VehicleImages vehicleImages);

        Task<BaseResponse<string>> AddVehicleLicense(CarLicense carLicense);

        Task<BaseResponse<string>> AddVehicleInsurance(AddPartialInsurance editInsurance);

        Task<BaseResponse<string>> AddVehiclePricing(TripPreferences tripPreferences);

        /// <summary>
        /// Returns an array of QuestionAndAnswer pairs rather than a List.
        /// </summary>
        Task<BaseResponse<QuestionAndAnswer[]>> GetInsuranceFaqList();

        /// <summary>
        /// The limit is unsigned, so it cannot be negative.
        /// </summary>
        Task<BaseResponse<uint>> GetVehicleKmLimit(string vehicleCode);

        /// <summary>
        /// ToggleUserFavoriteCar and FavoriteUnfavorite have the same signature; both take only a
        /// vehicle code.
        /// </summary>
        Task<BaseResponse<bool>> ToggleUserFavoriteCar(string vehicleCode);

        Task<BaseResponse<bool>> FavoriteUnfavorite(string vehicleCode);

        Task<BaseResponse<VehicleFilterResult>> GetFavoriteCars();
    }
}
