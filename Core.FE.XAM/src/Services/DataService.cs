/*
 * HTTP client for a REST API. It builds URLs from a configured host, port and path segments, adds
 * auth, language and app headers, and turns every reply into a BaseResponse envelope. Server
 * settings are static and shared by all instances; when BaseServerUrl is blank, the host and port
 * come from the environment variable named by ServerVariable. Every verb goes through SendAsync,
 * which throws on 401 and on any nonzero code that is not listed as allowed. Get adds an in-memory
 * cache and an optional local-storage cache, chosen by DataSource.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Core.FE.XAM.Services
{
    public sealed class DataService : IDataService
    {
        public const string ServerVariable = "DALBEREX_SERVER";

        /// <summary>
        /// One HttpClient with a 60-second timeout is shared by every instance; a timeout surfaces
        /// as a TimeoutException from SendOrTimeoutAsync.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>
        /// Age is checked only on CacheAndDataThenExpire reads; other memory reads ignore it.
        /// </summary>
        private static readonly TimeSpan _cacheLifetime = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Maps "GET " plus the full URL to the raw reply JSON and the UTC time it was stored; each
        /// DataService instance has its own cache.
        /// </summary>
        private readonly ConcurrentDictionary<string, (DateTime Stored, string Json)> _memoryCache = new ConcurrentDictionary<string, (DateTime, string)>();
        private readonly ISessionManager _sessionManager;
        private readonly ICultureManager _cultureManager;
        private readonly IStorageManager _storageManager;

        public DataService(ISessionManager sessionManager, ICultureManager cultureManager, IStorageManager storageManager)
        {
            _sessionManager = sessionManager;
            _cultureManager = cultureManager;
            _storageManager = storageManager;
        }

        public static string BaseServerUrl { get; set; }

        /// <summary>
        /// Port 443 selects https; any other port, including the default 80, selects http.
        /// </summary>
        public static int BaseServerPort { get; set; } = 80;

        public static string BaseApiUrl { get; set; } = "api";

        public static CaseStrategy CaseStrategy { get; set; } = CaseStrategy.None;

        public static void Configure(string baseServerUrl, int baseServerPort, string baseApiUrl, CaseStrategy caseStrategy = CaseStrategy.None)
        {
            BaseServerUrl = baseServerUrl;
            BaseServerPort = baseServerPort;
            BaseApiUrl = baseApiUrl;
            CaseStrategy = caseStrategy;
        }

        public static string BuildUrl(string serviceName, string actionName, object parameters = null)
        {
            string host = BaseServerUrl;
            int port = BaseServerPort;
            string variable = Environment.GetEnvironmentVariable(ServerVariable);
            if (string.IsNullOrWhiteSpace(host) && !string.IsNullOrWhiteSpace(variable))
            {
                // The variable is read only when BaseServerUrl is blank, and its port then
                // overrides BaseServerPort: "H:8443" gives host H and port 8443, while "H" alone
                // or an unparsable port falls back to 80.
                string[] parts = variable.Split(':');
                host = parts[0];
                port = parts.Length > 1 && int.TryParse(parts[1], out int parsed) ? parsed : 80;
            }

            if (string.IsNullOrWhiteSpace(host))
            {
                throw new InvalidOperationException("The server address is not configured (DataService.Configure or " + ServerVariable + ").");
            }

            string scheme = port == 443 ? "https" : "http";
            // Blank segments are dropped and outer slashes trimmed: BaseApiUrl "api", service
            // "/users/" and an empty action give "api/users".
            string path = string.Join("/", new[] { BaseApiUrl, serviceName, actionName }
                .Where(part => !string.IsNullOrWhiteSpace(part))
                .Select(part => part.Trim('/')));
            string query = ToQueryString(parameters);
            return $"{scheme}://{host}:{port}/{path}{(query.Length > 0 ? "?" + query : string.Empty)}";
        }

        public async Task<BaseResponse<T>> Get<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            bool cache = true, DataSource dataSource = DataSource.Auto, List<int> allowedStatusCodes = null)
        {
            // A DataSource passed by mistake as parameters is treated as no parameters rather than
            // as query fields.
            string url = BuildUrl(serviceName, actionName, parameters is DataSource ? null : parameters);
            string key = "GET " + url;

            switch (dataSource)
            {
                // Cache reads memory only when cache is true and ignores age.
                // CacheAndDataThenExpire reads memory whatever cache is, but only within the
                // lifetime. A hit returns without a request, and a miss falls through to the
                // network.
                case DataSource.Cache when cache:
                case DataSource.CacheAndDataThenExpire:
                    if (TryReadMemory(key, dataSource == DataSource.CacheAndDataThenExpire, out BaseResponse<T> cached))
                    {
                        return cached;
                    }

                    break;
                // With cache true, a stored reply is returned without contacting the server;
                // stored replies have no age check.
                case DataSource.LocalStorage when cache:
                    string stored = await _storageManager.GetItemAsync<string>(CacheKey(key));
                    if (stored != null)
                    {
                        return Deserialize<T>(stored, HttpStatusCode.OK);
                    }

                    break;
            }

            try
            {
                var (response, json) = await SendAsync<T>(HttpMethod.Get, url, null, headers, allowedStatusCodes);
                // Only replies with body code 0 are cached; allowed nonzero codes are returned but
                // not stored. Every data source refreshes the memory entry, so plain Auto reads
                // also provide the fallback below.
                if (response.SuccessCode == 0)
                {
                    _memoryCache[key] = (DateTime.UtcNow, json);
                    if (dataSource == DataSource.LocalStorage)
                    {
                        // Written to the non-secure store under the prefixed key from CacheKey.
                        await _storageManager.SetItemAsync(CacheKey(key), json);
                    }
                }

                return response;
            }
            catch (HttpRequestException) when (dataSource == DataSource.Auto && TryReadMemory(key, false, out BaseResponse<T> fallback))
            {
                return fallback;
            }
        }

        public async Task<BaseResponse<T>> Post<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> expectedResponses = null) =>
            (await SendAsync<T>(HttpMethod.Post, BuildUrl(serviceName, actionName), JsonContent(body), headers, expectedResponses)).Response;

        public async Task<BaseResponse<T>> Put<T>(string serviceName, string actionName, object body = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) =>
            (await SendAsync<T>(HttpMethod.Put, BuildUrl(serviceName, actionName), JsonContent(body), headers, allowedStatusCodes)).Response;

        public async Task<BaseResponse<T>> Delete<T>(string serviceName, string actionName, object parameters = null, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) =>
            (await SendAsync<T>(HttpMethod.Delete, BuildUrl(serviceName, actionName, parameters), null, headers, allowedStatusCodes)).Response;

        public async Task<BaseResponse<T>> PostForm<T>(string serviceName, string actionName, object form, Dictionary<string, string> headers = null,
            List<int> allowedStatusCodes = null) =>
            (await SendAsync<T>(HttpMethod.Post, BuildUrl(serviceName, actionName), new FormUrlEncodedContent(ToPairs(form)), headers, allowedStatusCodes)).Response;

        private async Task<(BaseResponse<T> Response, string Json)> SendAsync<T>(HttpMethod method, string url, HttpContent content,
            Dictionary<string, string> headers, List<int> allowedCodes)
        {
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            {
                await AddHeadersAsync(request, headers);
                using (HttpResponseMessage message = await SendOrTimeoutAsync(request))
                {
                    string json = message.Content == null ? null : await message.Content.ReadAsStringAsync();
                    // The body is parsed before the status checks, so a failing reply's envelope
                    // can supply the code and message for the exception.
                    BaseResponse<T> response = Deserialize<T>(json, message.StatusCode);

                    // A 401 throws first unless 401 is allowed. When it is, the 401 becomes
                    // SuccessCode below and then passes the allowed check, so the envelope is
                    // returned.
                    if (message.StatusCode == HttpStatusCode.Unauthorized && allowedCodes?.Contains(401) != true)
                    {
                        throw new UnauthorizedException($"{method} {url} answered 401.");
                    }

                    // An HTTP failure with no body code takes the HTTP status as its code: a 404
                    // with an empty body becomes SuccessCode 404. A nonzero body code is kept even
                    // on a 2xx reply.
                    if (!message.IsSuccessStatusCode && response.SuccessCode == 0)
                    {
                        response.SuccessCode = (int)message.StatusCode;
                    }

                    // Any nonzero code not in allowedCodes throws with ErrorMessage, or with
                    // Message when ErrorMessage is null; a null list exempts nothing.
                    if (response.SuccessCode != 0 && allowedCodes?.Contains(response.SuccessCode) != true)
                    {
                        throw new BusinessException(response.SuccessCode, response.ErrorMessage ?? response.Message);
                    }

                    return (response, json);
                }
            }
        }

        private static async Task<HttpResponseMessage> SendOrTimeoutAsync(HttpRequestMessage request)
        {
            try
            {
                // No cancellation token is passed, so a TaskCanceledException here comes from
                // HttpClient's timeout. It is rethrown as TimeoutException with the original as
                // the inner exception.
                return await _httpClient.SendAsync(request);
            }
            catch (TaskCanceledException exception)
            {
                throw new TimeoutException($"{request.Method} {request.RequestUri} timed out.", exception);
            }
        }

        private async Task AddHeadersAsync(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            // A null session manager or a session without a token adds no Authorization header.
            UserSession session = _sessionManager == null ? null : await _sessionManager.GetCurrentSession();
            if (!string.IsNullOrWhiteSpace(session?.Token))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + session.Token);
            }

            CultureInfo culture = _cultureManager?.CurrentCulture ?? CultureInfo.CurrentUICulture;
            // Only the two-letter language code is sent, e.g. "fr" for fr-CA.
            request.Headers.TryAddWithoutValidation("Accept-Language", culture.TwoLetterISOLanguageName);

            // Resolved on every request; when the result is null, the tenant and version headers
            // are left out.
            IApplicationManager application = ExceptionsHandler.TryResolve<IApplicationManager>();
            if (application != null)
            {
                request.Headers.TryAddWithoutValidation("X-Tenant-Id", application.TenantId);
                request.Headers.TryAddWithoutValidation("X-App-Version", application.Version);
            }

            // Caller headers are added last and replace any header of the same name set above,
            // such as Authorization. Content headers like Content-Type are refused by request
            // headers, and TryAddWithoutValidation drops them without an error.
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.Remove(header.Key);
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        private bool TryReadMemory<T>(string key, bool expire, out BaseResponse<T> response)
        {
            response = null;
            // Age matters only when expire is true: with the five-minute lifetime, an entry stored
            // six minutes ago misses and one stored four minutes ago hits.
            if (!_memoryCache.TryGetValue(key, out var entry) || (expire && DateTime.UtcNow - entry.Stored > _cacheLifetime))
            {
                return false;
            }

            // A cached reply is rebuilt with status 200 whatever status it first arrived with.
            response = Deserialize<T>(entry.Json, HttpStatusCode.OK);
            return true;
        }

        private static string CacheKey(string key) => "DataService:" + key;

        /// <summary>
        /// Shared by request bodies, form and query flattening, and reply parsing, so all of them
        /// follow the same property rules.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { ContractResolver = new PublicPropertiesContractResolver() };

        private static BaseResponse<T> Deserialize<T>(string json, HttpStatusCode statusCode)
        {
            BaseResponse<T> response = null;
            if (!string.IsNullOrWhiteSpace(json))
            {
                try
                {
                    JToken token = JToken.Parse(json);
                    // A JSON object holding any of these keys is read as the envelope itself.
                    // Anything else, such as an array, a bare value or an object without them,
                    // becomes Data. The keys match case-sensitively, so "DATA" does not count.
                    response = token is JObject envelope && (envelope.ContainsKey("data") || envelope.ContainsKey("Data") || envelope.ContainsKey("successCode")
                                                              || envelope.ContainsKey("SuccessCode") || envelope.ContainsKey("access_token"))
                        ? envelope.ToObject<BaseResponse<T>>(JsonSerializer.Create(SerializerSettings))
                        : new BaseResponse<T> { Data = token.ToObject<T>(JsonSerializer.Create(SerializerSettings)) };
                }
                catch (Exception exception) when (exception is JsonException || exception is ArgumentException || exception is FormatException || exception is InvalidCastException)
                {
                    // For string results, text that cannot be parsed is returned verbatim as Data,
                    // such as a plain-text reply OK. For other types the result falls back to an
                    // empty envelope.
                    response = typeof(T) == typeof(string) ? new BaseResponse<T> { Data = (T)(object)json } : null;
                }
            }

            // An empty body or a failed parse leaves SuccessCode 0, so success then depends on the
            // HTTP status alone.
            response ??= new BaseResponse<T>();
            response.StatusCode = (int)statusCode;
            return response;
        }

        private static HttpContent JsonContent(object body) =>
            body == null ? null : new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json");

        private static IEnumerable<KeyValuePair<string, string>> ToPairs(object value)
        {
            if (value == null)
            {
                yield break;
            }

            // Input that is already paired, such as a Dictionary<string, string>, passes through
            // unchanged, including null values.
            if (value is IEnumerable<KeyValuePair<string, string>> pairs)
            {
                foreach (var pair in pairs)
                {
                    yield return pair;
                }

                yield break;
            }

            // A value that does not serialize to an object, such as a string or number, produces
            // no pairs.
            if (!(JToken.FromObject(value, JsonSerializer.Create(SerializerSettings)) is JObject properties))
            {
                yield break;
            }

            foreach (JProperty property in properties.Properties())
            {
                switch (property.Value.Type)
                {
                    // Null properties are left out entirely rather than sent as empty values.
                    case JTokenType.Null:
                    case JTokenType.Undefined:
                        break;
                    case JTokenType.Array:
                        // Arrays repeat the name: { ids: [1, 2] } gives ids=1 and ids=2.
                        foreach (JToken item in property.Value)
                        {
                            yield return new KeyValuePair<string, string>(property.Name, Scalar(item));
                        }

                        break;
                    default:
                        yield return new KeyValuePair<string, string>(property.Name, Scalar(property.Value));
                        break;
                }
            }
        }

        private static string Scalar(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Date:
                    // Dates use invariant yyyy-MM-ddTHH:mm:ss, with no fractional seconds and no
                    // offset suffix.
                    return token.Value<DateTime>().ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    // Booleans are lower-case, unlike bool.ToString, which gives True and False.
                    return token.Value<bool>() ? "true" : "false";
                case JTokenType.Object:
                case JTokenType.Array:
                    // Nested objects, and arrays inside arrays, are sent as compact JSON text.
                    return token.ToString(Formatting.None);
                default:
                    // Invariant culture keeps 1.5 as "1.5" even under a culture with a comma
                    // decimal separator.
                    return Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
            }
        }

        private static string ToQueryString(object parameters) =>
            string.Join("&", ToPairs(parameters).Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty)));

        private sealed class PublicPropertiesContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Types without [JsonObject] are switched to opt-out, so all public members are
            /// serialized even on a type marked for opt-in. Private members marked [JsonProperty],
            /// such as the access_token setter on BaseResponse, are still bound.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                base.CreateProperties(type, type.IsDefined(typeof(JsonObjectAttribute), true) ? memberSerialization : MemberSerialization.OptOut);
        }
    }
}
