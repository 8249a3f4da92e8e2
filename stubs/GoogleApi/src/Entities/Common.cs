// Stand-in for GoogleApi (vivet): the shared entities (request base, location, geometry, address components, status).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GoogleApi.Entities.Common.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GoogleApi.Entities
{
    public abstract class BaseRequest
    {
        public string Key { get; set; }

        public string Language { get; set; }

        protected internal abstract string Path { get; }

        protected internal virtual IList<KeyValuePair<string, string>> GetQueryStringParameters() =>
            new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("key", Key),
                new KeyValuePair<string, string>("language", Language)
            };
    }

    public abstract class BaseResponse
    {
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Status? Status { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}

namespace GoogleApi.Entities.Common
{
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        [JsonProperty("lat")]
        public double Latitude { get; set; }

        [JsonProperty("lng")]
        public double Longitude { get; set; }

        public override string ToString() => FormattableString.Invariant($"{Latitude},{Longitude}");
    }

    public class ViewPort
    {
        [JsonProperty("northeast")]
        public Location NorthEast { get; set; }

        [JsonProperty("southwest")]
        public Location SouthWest { get; set; }
    }

    public class Geometry
    {
        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("viewport")]
        public ViewPort ViewPort { get; set; }
    }

    public class AddressComponent
    {
        [JsonProperty("long_name")]
        public string LongName { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }

        [JsonProperty("types")]
        [JsonConverter(typeof(AddressComponentTypesConverter))]
        public IEnumerable<AddressComponentType> Types { get; set; } = new List<AddressComponentType>();
    }

    internal sealed class AddressComponentTypesConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var types = new List<AddressComponentType>();

            // TryParse drops any name that is not in this short enum, so a component typed only as
            // point_of_interest ends up with empty Types, where the library's fuller enum would
            // keep that type.
            foreach (var name in serializer.Deserialize<List<string>>(reader) ?? new List<string>())
            {
                if (Enum.TryParse<AddressComponentType>(name, true, out var type))
                {
                    types.Add(type);
                }
            }

            return types;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}

namespace GoogleApi.Entities.Common.Enums
{
    public enum Status
    {
        [EnumMember(Value = "OK")]
        Ok,
        [EnumMember(Value = "ZERO_RESULTS")]
        ZeroResults,
        [EnumMember(Value = "OVER_QUERY_LIMIT")]
        OverQueryLimit,
        [EnumMember(Value = "REQUEST_DENIED")]
        RequestDenied,
        [EnumMember(Value = "INVALID_REQUEST")]
        InvalidRequest,
        [EnumMember(Value = "NOT_FOUND")]
        NotFound,
        [EnumMember(Value = "UNKNOWN_ERROR")]
        UnknownError
    }

    public enum AddressComponentType
    {
        Street_Address,
        Street_Number,
        Route,
        Political,
        Country,
        Administrative_Area_Level_1,
        Administrative_Area_Level_2,
        Administrative_Area_Level_3,
        Administrative_Area_Level_4,
        Administrative_Area_Level_5,
        Locality,
        Sublocality,
        Sublocality_Level_1,
        Sublocality_Level_2,
        Sublocality_Level_3,
        Neighborhood,
        Premise,
        Postal_Code,
        AdministrativeAreaLevel1 = Administrative_Area_Level_1,
        AdministrativeAreaLevel2 = Administrative_Area_Level_2,
        Sublocality1 = Sublocality_Level_1
    }
}
