/*
 * Async reference-data lookups for city areas, countries, vehicle types, years, makes and high
 * seasons, each returned as a BaseResponse list. ReadHowDalberexWorkTopics returns a plain list
 * without BaseResponse, and ClearLookups is synchronous. GetVehicleMakes takes a nullable flag and
 * an optional country code that defaults to null.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.HowDalberexWorks;
using Dalberex.Common.Models.VehicleLookupsModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface ILookups
    {
        Task<BaseResponse<List<CityAreas>>> GetCitiesAreas();
        Task<BaseResponse<List<Country>>> GetCountries();
        Task<BaseResponse<List<VehicleType>>> GetVehiclesTypes();
        Task<BaseResponse<List<string>>> GetVehicleYears();
        Task<BaseResponse<List<BaseMake>>> GetVehicleMakes(bool? makesWithCarsOnly, string countryCode = null);
        Task<BaseResponse<List<HighSeason>>> GetHighSeasons();

        Task<List<HowDalberexWork>> ReadHowDalberexWorkTopics();

        void ClearLookups();
    }
}
