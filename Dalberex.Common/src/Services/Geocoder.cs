/*
 * Turns an address into positions and a position into addresses by delegating each lookup to the
 * location service.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Common.Services
{
    public sealed class Geocoder : IGeocoder
    {
        private readonly ILocationService _locationService;

        public Geocoder(ILocationService locationService)
        {
            _locationService = locationService;
        }

        public async Task<IEnumerable<Position>> GetLocationsAsync(string address)
        {
            var positions = new List<Position>();
            foreach (var found in await _locationService.Search(new SearchQuery { Query = address }).ConfigureAwait(false))
            {
                // Search hits that already carry a valid position are used as they are; every
                // other hit triggers one details lookup, and these run one after another.
                var detail = found.Position?.IsValid == true ? found : await _locationService.GetPlaceDetails(found).ConfigureAwait(false);
                // Hits whose details come back null or still lack a valid position are dropped, so
                // the result can be shorter than the search results, or empty.
                if (detail?.Position?.IsValid == true)
                {
                    positions.Add(detail.Position);
                }
            }

            return positions;
        }

        public async Task<IEnumerable<AddressDetail>> GetPlacemarksAsync(Position location)
        {
            var address = await _locationService.GetNearestAddress(location).ConfigureAwait(false);
            return address == null ? Enumerable.Empty<AddressDetail>() : new[] { address };
        }
    }
}
