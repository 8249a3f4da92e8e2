/*
 * Gets the current UTC time from the app's base server. One path reads a currentDateTime field
 * from a world-clock endpoint; the other sends a HEAD request and reads the HTTP Date header. The
 * header is also the fallback when the first path gets a failing status or no field, and a missing
 * header throws InvalidOperationException.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Newtonsoft.Json.Linq;

namespace Dalberex.Common.Services
{
    public sealed class TimeService : ITimeService
    {
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>
        /// Port 443 selects https and any other port selects http; the port is written into the URL
        /// either way.
        /// </summary>
        private static string ServerUrl =>
            $"{(Settings.Settings.BaseServerPort == 443 ? "https" : "http")}://{Settings.Settings.BaseServerUrl}:{Settings.Settings.BaseServerPort}/";

        public async Task<DateTime> GetTimeFromWorldClock()
        {
            using var response = await _httpClient.GetAsync(ServerUrl + "api/worldclock/utc/now").ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var value = JObject.Parse(json)["currentDateTime"];
                if (value != null)
                {
                    return value.Value<DateTime>().ToUniversalTime();
                }
            }

            return ReadServerDate(response);
        }

        public async Task<DateTime> GetTimeFromNtpAsync()
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, ServerUrl);
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            return ReadServerDate(response);
        }

        /// <summary>
        /// Blocks the calling thread until the request finishes.
        /// </summary>
        public DateTime GetTimeFromNtp() => GetTimeFromNtpAsync().GetAwaiter().GetResult();

        private static DateTime ReadServerDate(HttpResponseMessage response) =>
            response.Headers.Date?.UtcDateTime ?? throw new InvalidOperationException("The time server sent no date.");
    }
}
