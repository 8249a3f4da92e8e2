/*
 * Fetches country data from the "identity" service through the IDataService handed to BaseService.
 * Both calls send identical arguments apart from the relative path and the result type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Identity.Models;

namespace Dalberex.Modules.Identity.Services.Identity
{
    internal class CountryService : BaseService, ICountryService
    {
        public CountryService(IDataService dataService) : base(dataService, "identity")
        {
        }

        #region -- ICountryService Implementation --

        public Task<BaseResponse<List<Country>>> GetCountries()
        {
            // Reads the plain country list from the "countries" path into a List of Country.
            return DataService.Get<List<Country>>(BaseServiceName, $"countries", null, null, true, DataSource.Auto, null);
        }

        public Task<BaseResponse<Countries>> GetAllCountries()
        {
            // Uses the same request shape but reads the "countries/dial_codes" path into a single
            // Countries object instead of a list.
            return DataService.Get<Countries>(BaseServiceName, $"countries/dial_codes", null, null, true, DataSource.Auto, null);
        }

        #endregion
    }
}
