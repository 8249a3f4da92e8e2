// Stand-in for GoogleApi (vivet): the HTTP side; requests go to the server named by DALBEREX_SERVER ("host:port"), never to Google's host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GoogleApi.Entities;
using GoogleApi.Entities.Maps.Geocoding;
using GoogleApi.Entities.Maps.Geocoding.Location.Request;
using GoogleApi.Entities.Places.AutoComplete.Request;
using GoogleApi.Entities.Places.AutoComplete.Response;
using GoogleApi.Entities.Places.Details.Request;
using GoogleApi.Entities.Places.Details.Response;
using Newtonsoft.Json;

namespace GoogleApi
{
    public static class GoogleServer
    {
        public static string Address { get; set; } = Environment.GetEnvironmentVariable("DALBEREX_SERVER");

        internal static Uri BaseUri
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Address))
                {
                    throw new InvalidOperationException("DALBEREX_SERVER (host:port) is not set.");
                }

                var builder = new UriBuilder("http://" + Address.Trim());

                // Only port 443 switches to https, and any other port is called over plain http,
                // whereas the library always calls the Google endpoints over https.
                if (builder.Port == 443)
                {
                    builder.Scheme = "https";
                }

                return builder.Uri;
            }
        }
    }

    public sealed class HttpEngine<TRequest, TResponse>
        where TRequest : BaseRequest
    {
        private static readonly HttpClient _client = new HttpClient();

        public async Task<TResponse> QueryAsync(TRequest request, CancellationToken cancellationToken = default)
        {
            var query = string.Join("&", request.GetQueryStringParameters()
                .Where(parameter => parameter.Value != null)
                .Select(parameter => $"{parameter.Key}={Uri.EscapeDataString(parameter.Value)}"));
            var uri = new UriBuilder(new Uri(GoogleServer.BaseUri, request.Path)) { Query = query }.Uri;

            using (var response = await _client.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<TResponse>(json);
            }
        }
    }

    public static class GoogleMaps
    {
        public static HttpEngine<LocationGeocodeRequest, GeocodeResponse> LocationGeocode { get; } = new HttpEngine<LocationGeocodeRequest, GeocodeResponse>();
    }

    public static class GooglePlaces
    {
        public static HttpEngine<PlacesAutoCompleteRequest, PlacesAutoCompleteResponse> AutoComplete { get; } = new HttpEngine<PlacesAutoCompleteRequest, PlacesAutoCompleteResponse>();

        public static HttpEngine<PlacesDetailsRequest, PlacesDetailsResponse> Details { get; } = new HttpEngine<PlacesDetailsRequest, PlacesDetailsResponse>();
    }
}
