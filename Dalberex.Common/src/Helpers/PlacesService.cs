/*
 * Wraps three Google calls: reverse geocoding a coordinate, fetching place details by id, and
 * autocomplete predictions. Each request carries the API key from settings and the language of the
 * current UI culture. Details and autocomplete return at once for blank input, without a request.
 * A null response becomes a null result or an empty sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GoogleApi;
using GoogleApi.Entities.Maps.Geocoding;
using GoogleApi.Entities.Maps.Geocoding.Location.Request;
using GoogleApi.Entities.Places.AutoComplete.Request;
using GoogleApi.Entities.Places.AutoComplete.Request.Enums;
using GoogleApi.Entities.Places.Common;
using GoogleApi.Entities.Places.Details.Request;
using GoogleApi.Entities.Places.Details.Response;
using Dalberex.Common.Models.PlacesSearch;
using Location = GoogleApi.Entities.Common.Location;

namespace Dalberex.Common.Helpers
{
    public static class PlacesService
    {
        /// <summary>
        /// The language is read on every request, so a culture change applies to the next call; for
        /// example, en-US gives "en".
        /// </summary>
        private static string Language => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        /// <summary>
        /// There is no input check and no catch, so any exception from the query reaches the
        /// caller.
        /// </summary>
        public static Task<GeocodeResponse> GetAddressesFromLocation(double latitude, double longitude) =>
            GoogleMaps.LocationGeocode.QueryAsync(new LocationGeocodeRequest
            {
                Key = Settings.Settings.GoogleApiKey,
                Language = Language,
                Location = new Location(latitude, longitude)
            });

        public static async Task<DetailsResult> GetPlace(string placeId)
        {
            if (string.IsNullOrWhiteSpace(placeId))
            {
                return null;
            }

            var response = await GooglePlaces.Details.QueryAsync(new PlacesDetailsRequest
            {
                Key = Settings.Settings.GoogleApiKey,
                Language = Language,
                PlaceId = placeId
            }).ConfigureAwait(false);

            // A null response gives null, the same as a blank id.
            return response?.Result;
        }

        public static async Task<IEnumerable<Prediction>> GetPlaces(string query, string sessionToken, Components components, PlaceType placeType)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return Enumerable.Empty<Prediction>();
            }

            var response = await GooglePlaces.AutoComplete.QueryAsync(new PlacesAutoCompleteRequest
            {
                Key = Settings.Settings.GoogleApiKey,
                Language = Language,
                Input = query,
                Components = components,
                Type = ToRestrictPlaceType(placeType)
            }).ConfigureAwait(false);

            // A null response or a null Predictions list both give an empty sequence, so callers
            // can enumerate the result without a null check.
            return response?.Predictions ?? Enumerable.Empty<Prediction>();
        }

        /// <summary>
        /// Maps the app's PlaceType to the library's restriction enum one to one. Any other value
        /// leaves the request's Type null.
        /// </summary>
        private static RestrictPlaceType? ToRestrictPlaceType(PlaceType placeType) => placeType switch
        {
            PlaceType.Geocode => RestrictPlaceType.Geocode,
            PlaceType.Address => RestrictPlaceType.Address,
            PlaceType.Establishment => RestrictPlaceType.Establishment,
            PlaceType.Regions => RestrictPlaceType.Regions,
            PlaceType.Cities => RestrictPlaceType.Cities,
            _ => null
        };
    }
}
