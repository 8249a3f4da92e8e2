/*
 * Implements ILocationService against the Azure Maps REST API. Search sends a fuzzy text query and
 * GetNearestAddress sends a reverse lookup from a position, both on a per-instance HttpClient with
 * a shared query-string prefix. Replies pass through ConvertResponseToObject, which turns any
 * non-success status into a null result, and each caller then maps the deserialized models to
 * AddressDetail. GetPlaceDetails is not supported by this provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Location;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Newtonsoft.Json;

namespace Dalberex.Common.Services
{
    public class AzureLocationService : ILocationService
    {
        private readonly HttpClient _mapsHttpClient;

        public AzureLocationService()
        {
            _mapsHttpClient = new HttpClient
            {
                BaseAddress = new Uri("https://atlas.microsoft.com/")
            };
        }

        /// <summary>
        /// Shared prefix appended after each endpoint path. It starts with the json? format
        /// segment, so every parameter added after it begins with &amp;.
        /// </summary>
        private static readonly string _requiredParameters
            = "json?subscription-key=YOUR_AZURE_MAPS_SUBSCRIPTION_KEY&api-version=1.0";

        /// <summary>
        /// A non-success status code gives default(T), which is null for the reference models used
        /// here, instead of throwing; a successful body is deserialized with Json.NET.
        /// </summary>
        private static async Task<T> ConvertResponseToObject<T>(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode) return default;

            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            return JsonConvert.DeserializeObject<T>(responseContent);
        }


        private IList<AddressDetail> CreateAzureSearchResults(FuzzyResults fuzzy)
        {
            var locations = new List<AddressDetail>();
            // A null reply, or a reply with no Results array, yields an empty list rather than
            // null.
            if (fuzzy?.Results == null) return locations;

            foreach (var item in fuzzy.Results)
            {
                var location = new AddressDetail
                {
                    CountrySubdivision = item.Address.CountrySubdivision,
                    MunicipalitySubdivision = item.Address.MunicipalitySubdivision,
                    Detail = item.Address.FreeformAddress,
                    StreetName = item.Address.StreetName,
                    Viewport = LocationBoundary.FromAzureViewport(item.Viewport),
                    Position = new Position(item.Position.Lat, item.Position.Lon)
                };
                locations.Add(location);
            }

            return locations;
        }

        public async Task<IList<AddressDetail>> Search(SearchQuery searchQuery)
        {
            // A blank or whitespace query returns an empty list without making a request. The
            // query text is URL-escaped, while the country code is appended as given.
            if (string.IsNullOrWhiteSpace(searchQuery.Query)) return new List<AddressDetail>();

            using var response = await _mapsHttpClient.GetAsync(
                    "search/fuzzy/" + _requiredParameters +
                    "&query=" +
                    Uri.EscapeDataString(searchQuery.Query) +
                    "&countrySet=" +
                    searchQuery.Country)
                .ConfigureAwait(false);

            var fuzzy = await ConvertResponseToObject<FuzzyResults>(response);

            var locations = CreateAzureSearchResults(fuzzy);

            return locations;
        }

        public async Task<AddressDetail> GetNearestAddress(Position position)
        {
            // InvariantCulture keeps the dot as the decimal separator, so lat 30.5 and lon 31.2
            // become query=30.5,31.2. Under a comma culture the text would be 30,5,31,2, and the
            // pair could no longer be split.
            using var response = await _mapsHttpClient.GetAsync(
                string.Format(CultureInfo.InvariantCulture, "search/address/reverse/{0}&query={1},{2}", _requiredParameters, position.Lat,
                    position.Lon));

            var results = await ConvertResponseToObject<ReverseAddress>(response);
            // Takes the first address only; an empty Addresses array or a null reply gives null.
            var address = results?.Addresses?.FirstOrDefault();

            return address?.ToAddress();
        }


        /// <summary>
        /// Throws NotSupportedException synchronously, before any Task exists, so callers see the
        /// exception at the call itself rather than on await.
        /// </summary>
        public Task<AddressDetail> GetPlaceDetails(AddressDetail address)
        {
            throw new NotSupportedException();
        }
    }
}
