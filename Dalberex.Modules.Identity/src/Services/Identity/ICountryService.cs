/*
 * Contract for fetching country data, either as a list or as a Countries model, each wrapped in
 * BaseResponse.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Modules.Identity.Services.Identity
{
    public interface ICountryService
    {
        Task<BaseResponse<List<Country>>> GetCountries();
        Task<BaseResponse<Countries>> GetAllCountries();
    }
}
