/*
 * Holds lookup lists fetched from the data service and caches each in a public property. Each
 * getter fetches again only when its cached response is missing, has a nonzero SuccessCode or has
 * null Data. A failed response is still returned to the caller, and the next call retries it.
 * Vehicle lookups go to the "vehicle" sub-service, cities and countries go to BaseServiceName, and
 * the "how it works" topics are read as JSON over a separate HttpClient. ClearLookups drops most
 * caches so the next calls fetch again.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.HowDalberexWorks;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Common.Resources;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Dalberex.Common.Services
{
    public class Lookups : BaseService, ILookups
    {
        #region Sub-Services

        /// <summary>
        /// Service name for the vehicle endpoints (makes, years, types, high seasons).
        /// </summary>
        private const string VehicleServiceName = "vehicle";

        #endregion Sub-Services

        #region Properties

        /// <summary>
        /// The caches are public and settable, so code outside this class can replace or clear them
        /// directly.
        /// </summary>
        public BaseResponse<List<CityAreas>> CitiesAreasResponse { get; set; }
        public BaseResponse<List<Country>>   Countries           { get; set; }
        public BaseResponse<List<string>>    VehicleYears        { get; set; }
        public BaseResponse<List<VehicleType>>    VehiclesTypes       { get; set; }
        public BaseResponse<List<BaseMake>>  VehicleMakes        { get; set; }
        public BaseResponse<List<HighSeason>>  HighSeasons        { get; set; }
        public List<HowDalberexWork>  HowDalberexWorks        { get; set; }

        /// <summary>
        /// Arguments of the last makes request, compared with the new arguments to decide whether
        /// the cached makes still apply.
        /// </summary>
        private bool?  _vehicleMakesCarsOnly;
        private string _vehicleMakesCountryCode;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Passes "identity" to the base constructor together with the data service.
        /// </summary>
        public Lookups(IDataService        dataService) : base(
            dataService, "identity"
        ) {}

        #endregion Constructos

        #region Methods

        public async Task<BaseResponse<List<CityAreas>>> GetCitiesAreas()
        {
            // `is not {SuccessCode: 0}` is true both for null and for any nonzero code; for
            // example, a cached response with SuccessCode 3 is fetched again.
            if (CitiesAreasResponse is not {SuccessCode: 0} || CitiesAreasResponse.Data == null)
            {
                var citiesAreasResponse = await DataService.Get<List<CityAreas>>(
                                                               BaseServiceName,
                                                               "cities_with_areas_details"
                                                              )
                                                           .ConfigureAwait(false);

                CitiesAreasResponse = citiesAreasResponse;
            }

            return CitiesAreasResponse;
        }

        public async Task<BaseResponse<List<Country>>> GetCountries()
        {
            if (Countries is not { SuccessCode: 0 } || Countries.Data == null)
            {
                var countries = await DataService.Get<List<Country>>(
                                                    BaseServiceName, "countries"
                                                   )
                                                   .ConfigureAwait(false);

                Countries = countries;
            }

            return Countries;
        }

        /// <summary>
        /// Resets the cached lists to null so their getters fetch again. HighSeasons and the two
        /// makes-argument fields are left as they are; the fields have no effect once VehicleMakes
        /// is null, since the null check alone triggers a fetch.
        /// </summary>
        public void ClearLookups()
        {
            CitiesAreasResponse = null;
            Countries           = null;
            VehicleYears        = null;
            VehiclesTypes       = null;
            VehicleMakes        = null;
            HowDalberexWorks       = null;
        }

        /// <summary>
        /// The cache holds the list for the last arguments. A call with a different
        /// makesWithCarsOnly or countryCode fetches again.
        /// </summary>
        public async Task<BaseResponse<List<BaseMake>>> GetVehicleMakes(bool? makesWithCarsOnly, string countryCode)
        {
            // Besides a changed argument, a failed or empty cache also triggers a fetch. Two nulls
            // compare as equal, so a repeat call with null for both arguments is served from the
            // cache.
            if (VehicleMakes is not {SuccessCode: 0} || VehicleMakes.Data == null
                || _vehicleMakesCarsOnly != makesWithCarsOnly || _vehicleMakesCountryCode != countryCode)
            {
                // Both arguments go to the "makes" endpoint in an anonymous object under their own
                // names.
                var makes = await DataService.Get<List<BaseMake>>(
                                                    VehicleServiceName, "makes",
                                                    new
                                                    {
                                                        makesWithCarsOnly, countryCode
                                                    }
                                                   )
                                                   .ConfigureAwait(false);

                // The response and its arguments are stored together, even when the response
                // failed; the failure check above then causes a retry on the next call.
                VehicleMakes             = makes;
                _vehicleMakesCarsOnly    = makesWithCarsOnly;
                _vehicleMakesCountryCode = countryCode;
            }

            return VehicleMakes;
        }

        /// <summary>
        /// Fetches the "years" list once and keeps it until it fails, has null Data or is cleared.
        /// </summary>
        public async Task<BaseResponse<List<string>>> GetVehicleYears()
        {
            if (VehicleYears is not {SuccessCode: 0} || VehicleYears.Data == null)
            {
                var vehicleYears = await DataService.Get<List<string>>(
                                                        VehicleServiceName, "years"
                                                       )
                                                    .ConfigureAwait(false);

                VehicleYears = vehicleYears;
            }

            return VehicleYears;
        }

        /// <summary>
        /// Caches the "vehicle_types/iconed" list under the same success-and-data rule.
        /// </summary>
        public async Task<BaseResponse<List<VehicleType>>> GetVehiclesTypes()
        {
            if (VehiclesTypes is not {SuccessCode: 0} || VehiclesTypes.Data == null)
            {
                var vehicleTypes = await DataService.Get<List<VehicleType>>(
                                                        VehicleServiceName, "vehicle_types/iconed"
                                                       )
                                                    .ConfigureAwait(false);

                VehiclesTypes = vehicleTypes;
            }

            return VehiclesTypes;
        }

        /// <summary>
        /// Caches the "high_seasons" list; ClearLookups does not reset it.
        /// </summary>
        public async Task<BaseResponse<List<HighSeason>>> GetHighSeasons()
        {
            if (HighSeasons is not { SuccessCode: 0 } || HighSeasons.Data == null)
            {
                var vehicleTypes = await DataService.Get<List<HighSeason>>(
                                                        VehicleServiceName, "high_seasons"
                                                       )
                                                    .ConfigureAwait(false);

                HighSeasons = vehicleTypes;
            }

            return HighSeasons;
        }

        /// <summary>
        /// Only a non-empty list counts as cached. An empty list, whether returned by the server or
        /// set after an error, leads to another request on the next call.
        /// </summary>
        public async Task<List<HowDalberexWork>> ReadHowDalberexWorkTopics()
        {
            if (HowDalberexWorks != null && HowDalberexWorks.Count > 0) return HowDalberexWorks;

            try
            {
                // A new HttpClient is created on every uncached call, using the URL from
                // AppResource; a relative one is read from the app's server.
                var client = new HttpClient { BaseAddress = new Uri(Core.FE.XAM.Services.DataService.BuildUrl(null, null) + "/") };

                var resultResponse =
                    await client.GetAsync(AppResource.howDalberexWorksUrl).ConfigureAwait(false);

                // The status code is not checked. An error body that does not deserialize goes to
                // the catch, and a body of JSON null leaves HowDalberexWorks null.
                var result = await resultResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                HowDalberexWorks = JsonConvert.DeserializeObject<List<HowDalberexWork>>(result);
            }
            catch (Exception)
            {
                // Any failure, including a bad base URL, a network error or JSON that does not
                // deserialize, leaves an empty list; because of the Count > 0 check above, the
                // next call tries again.
                HowDalberexWorks = new List<HowDalberexWork>();
            }

            return HowDalberexWorks;
        }

        #endregion Methods
    }
}
