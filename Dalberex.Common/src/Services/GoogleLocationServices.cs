/*
 * Implements ILocationService through PlacesService, whose replies are GoogleApi geocoding,
 * place-details and prediction types. Search returns predictions that hold only a place id and
 * display text. GetPlaceDetails resolves a prediction's PlaceId into a full address, and
 * GetNearestAddress reverse-geocodes a position and keeps the first result. Two private overloads
 * build an AddressDetail by walking address components, and a third maps predictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.PlacesSearch;
using Dalberex.Common.Services.Abstractions.Interfaces;
using GoogleApi.Entities.Common.Enums;
using GoogleApi.Entities.Maps.Geocoding;
using GoogleApi.Entities.Maps.Geocoding.Common;
using GoogleApi.Entities.Places.Details.Response;
using Prediction = GoogleApi.Entities.Places.Common.Prediction;

namespace Dalberex.Common.Services
{
    public class GoogleLocationServices : ILocationService
    {

        #region Helpers

        /// <summary>
        /// Fills the identity and position fields directly, then sets region fields from each
        /// component according to its types. A component with several types fills several fields,
        /// and a later component of the same type overwrites an earlier one. For the country, the
        /// long name and the short code are both kept, for example Egypt and EG.
        /// </summary>
        private static AddressDetail GetAddressDetailFromGoogleGeocodingResult(Result result)
        {
            var address = new AddressDetail
            {
                PlaceId = result.PlaceId,
                Detail = result.FormattedAddress,
                AddrDetail = result.FormattedAddress,
                Position = result.Geometry.Location.ToDalberexPosition()
            };

            foreach (var addressComponent in result.AddressComponents)
            {
                if (addressComponent.Types.Contains(AddressComponentType.Country))
                {
                    address.Country = addressComponent.LongName;
                    address.CountryCode = addressComponent.ShortName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.AdministrativeAreaLevel1))
                {
                    address.CountrySubdivision = addressComponent.LongName;
                    address.PoliticalAdministrative = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.AdministrativeAreaLevel2))
                {
                    address.PoliticalAdministrative2 = addressComponent.LongName;
                    address.City = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality))
                {
                    address.Municipality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality1))
                {
                    address.MunicipalitySubdivision = addressComponent.LongName;
                }
            }

            return address;
        }


        /// <summary>
        /// Applies the same component rules as the Result overload, line for line, to a Places
        /// details result; a change to one overload needs the same change in the other.
        /// </summary>
        private static AddressDetail GetAddressDetailFromGoogleGeocodingResult(DetailsResult detailsResult)
        {
            var address = new AddressDetail
            {
                PlaceId = detailsResult.PlaceId,
                Detail = detailsResult.FormattedAddress,
                AddrDetail = detailsResult.FormattedAddress,
                Position = detailsResult.Geometry.Location.ToDalberexPosition()
            };

            foreach (var addressComponent in detailsResult.AddressComponents)
            {
                if (addressComponent.Types.Contains(AddressComponentType.Country))
                {
                    address.Country = addressComponent.LongName;
                    address.CountryCode = addressComponent.ShortName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.AdministrativeAreaLevel1))
                {
                    address.CountrySubdivision = addressComponent.LongName;
                    address.PoliticalAdministrative = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.AdministrativeAreaLevel2))
                {
                    address.PoliticalAdministrative2 = addressComponent.LongName;
                    address.City = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality))
                {
                    address.Municipality = addressComponent.LongName;
                }

                if (addressComponent.Types.Contains(AddressComponentType.Sublocality1))
                {
                    address.MunicipalitySubdivision = addressComponent.LongName;
                }
            }

            return address;
        }


        /// <summary>
        /// Predictions carry no components or geometry, so every location field is set to null
        /// explicitly. Position stays null until GetPlaceDetails is called with this PlaceId.
        /// </summary>
        private static AddressDetail GetAddressDetailFromGooglePlacePrediction(Prediction prediction)
        {
            return new AddressDetail
            {
                PlaceId = prediction.PlaceId,
                Detail = prediction.Description,
                AddrDetail = prediction.StructuredFormatting.SecondaryText,
                Name = prediction.StructuredFormatting.MainText,
                Country = null,
                CountryCode = null,
                CountryCodeIso3 = null,
                CountrySubdivision = null,
                PoliticalAdministrative = null,
                PoliticalAdministrative2 = null,
                City = null,
                Municipality = null,
                MunicipalitySubdivision = null,
                StreetName = null,
                Position = null,
                Viewport = null
            };
        }

        #endregion

        #region ILocationService Implementation

        public async Task<AddressDetail> GetNearestAddress(Position position)
        {
            // An invalid position returns null without a request; the null-forgiving Lat and Lon
            // reads below depend on this check.
            if (!position.IsValid) return null;

            var geocodeResponse =
                await PlacesService.GetAddressesFromLocation(position.Lat!.Value, position.Lon!.Value)
                .ConfigureAwait(false);

            // A null response and an empty Results list both give null; otherwise the first
            // result, in the order the service returned, is mapped.
            if (geocodeResponse == null || !geocodeResponse.Results.Any()) return null;

            var addressResult = geocodeResponse.Results.FirstOrDefault();

            return addressResult == null ? null : GetAddressDetailFromGoogleGeocodingResult(addressResult);

        }


        public async Task<AddressDetail> GetPlaceDetails(AddressDetail address)
        {

            // Only PlaceId is read from the argument, and a null place reply gives null.
            var place = await PlacesService.GetPlace(address.PlaceId).ConfigureAwait(false);

            return place == null ? null : GetAddressDetailFromGoogleGeocodingResult(place);

        }


        public async Task<IList<AddressDetail>> Search(SearchQuery searchQuery)
        {


            // The country filter is fixed to eg and the type to Geocode; searchQuery supplies only
            // the query text.
            var foundPlaces =
                await PlacesService
                .GetPlaces(searchQuery.Query, null, new Components("country:eg"), PlaceType.Geocode)
                .ConfigureAwait(false);

            var addressCollection = new List<AddressDetail>();

            // A null reply gives an empty list rather than null.
            if (foundPlaces == null) return addressCollection;
            addressCollection.AddRange(foundPlaces.Select(item => GetAddressDetailFromGooglePlacePrediction(item)));
            return addressCollection;
        }

        #endregion
    }
}
