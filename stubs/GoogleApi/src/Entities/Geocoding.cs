// Stand-in for GoogleApi (vivet): reverse geocoding request and response.
using System.Collections.Generic;
using GoogleApi.Entities.Common;
using Newtonsoft.Json;
using Coordinate = GoogleApi.Entities.Common.Location;

namespace GoogleApi.Entities.Maps.Geocoding
{
    public class GeocodeResponse : BaseResponse
    {
        [JsonProperty("results")]
        public IEnumerable<Common.Result> Results { get; set; } = new List<Common.Result>();
    }

    public class Components
    {
        public Components(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; }

        public override string ToString() => Filter;
    }
}

namespace GoogleApi.Entities.Maps.Geocoding.Common
{
    public class Result
    {
        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }

        [JsonProperty("address_components")]
        public IEnumerable<AddressComponent> AddressComponents { get; set; } = new List<AddressComponent>();
    }
}

namespace GoogleApi.Entities.Maps.Geocoding.Location.Request
{
    public class LocationGeocodeRequest : BaseRequest
    {
        public Coordinate Location { get; set; }

        protected internal override string Path => "maps/api/geocode/json";

        protected internal override IList<KeyValuePair<string, string>> GetQueryStringParameters()
        {
            var parameters = base.GetQueryStringParameters();
            parameters.Add(new KeyValuePair<string, string>("latlng", Location?.ToString()));
            return parameters;
        }
    }
}
