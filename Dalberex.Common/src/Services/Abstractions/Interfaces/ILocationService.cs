/*
 * Async address lookups that return AddressDetail: a list for a SearchQuery, the nearest address
 * to a Position, and details for an existing AddressDetail.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.PlacesSearch;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface ILocationService
    {
        Task<IList<AddressDetail>> Search(SearchQuery searchQuery);
        Task<AddressDetail> GetNearestAddress(Position position);
        Task<AddressDetail> GetPlaceDetails(AddressDetail address);
    }

}
