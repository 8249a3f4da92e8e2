/*
 * Async two-way geocoding: address text to candidate positions, and a position to candidate
 * address details.
 */
using Dalberex.Common.Models.Address;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface IGeocoder
    {
        Task<IEnumerable<Position>> GetLocationsAsync(string address);
        Task<IEnumerable<AddressDetail>> GetPlacemarksAsync(Position location);
    }
}
