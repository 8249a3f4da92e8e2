// Stand-in for GoogleApi (vivet): place autocomplete and place details requests and responses.
using System.Collections.Generic;
using GoogleApi.Entities.Common;
using GoogleApi.Entities.Maps.Geocoding;
using GoogleApi.Entities.Places.AutoComplete.Request.Enums;
using Newtonsoft.Json;

namespace GoogleApi.Entities.Places.Common
{
    public class StructuredFormat
    {
        [JsonProperty("main_text")]
        public string MainText { get; set; }

        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }

    public class Prediction
    {
        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("structured_formatting")]
        public StructuredFormat StructuredFormatting { get; set; }
    }
}

namespace GoogleApi.Entities.Places.AutoComplete.Request.Enums
{
    public enum RestrictPlaceType
    {
        Geocode,
        Address,
        Establishment,
        Regions,
        Cities
    }
}

namespace GoogleApi.Entities.Places.AutoComplete.Request
{
    public class PlacesAutoCompleteRequest : BaseRequest
    {
        public string Input { get; set; }

        public Components Components { get; set; }

        public RestrictPlaceType? Type { get; set; }

        protected internal override string Path => "maps/api/place/autocomplete/json";

        protected internal override IList<KeyValuePair<string, string>> GetQueryStringParameters()
        {
            var parameters = base.GetQueryStringParameters();
            // GoogleApi throws when Input is null or empty; this stub builds the request without
            // checking it.
            parameters.Add(new KeyValuePair<string, string>("input", Input));
            parameters.Add(new KeyValuePair<string, string>("components", Components?.Filter));
            parameters.Add(new KeyValuePair<string, string>("types", Type switch
            {
                RestrictPlaceType.Regions => "(regions)",
                RestrictPlaceType.Cities => "(cities)",
                null => null,
                _ => Type.ToString().ToLowerInvariant()
            }));
            return parameters;
        }
    }
}

namespace GoogleApi.Entities.Places.AutoComplete.Response
{
    public class PlacesAutoCompleteResponse : BaseResponse
    {
        [JsonProperty("predictions")]
        public IEnumerable<Common.Prediction> Predictions { get; set; } = new List<Common.Prediction>();
    }
}

namespace GoogleApi.Entities.Places.Details.Request
{
    public class PlacesDetailsRequest : BaseRequest
    {
        public string PlaceId { get; set; }

        protected internal override string Path => "maps/api/place/details/json";

        protected internal override IList<KeyValuePair<string, string>> GetQueryStringParameters()
        {
            var parameters = base.GetQueryStringParameters();
            // GoogleApi throws when PlaceId is missing; this stub sends the request without
            // checking it.
            parameters.Add(new KeyValuePair<string, string>("place_id", PlaceId));
            return parameters;
        }
    }
}

namespace GoogleApi.Entities.Places.Details.Response
{
    public class DetailsResult
    {
        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }

        [JsonProperty("address_components")]
        public IEnumerable<AddressComponent> AddressComponents { get; set; } = new List<AddressComponent>();
    }

    public class PlacesDetailsResponse : BaseResponse
    {
        [JsonProperty("result")]
        public DetailsResult Result { get; set; }
    }
}
