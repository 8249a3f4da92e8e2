/*
 * Drives the real DataService over HTTP against an HttpListener on a free loopback port. The tests
 * check URL and query building, headers, envelope reading, error codes, form posts, caching by
 * data source and reactive model bodies. The constructor points DataService's static server
 * settings at the listener and starts a background loop that records each request and its body and
 * answers from a table keyed by method and path. Dispose closes the listener and restores the
 * previous settings. Because those settings are static, the class joins the DataService
 * collection, whose tests xUnit does not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Exceptions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Xunit;

namespace Dalberex.Tests.CoreFeXam
{
    [Collection("DataService")]
    public sealed class DataServiceTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<HttpListenerRequest> _requests = new List<HttpListenerRequest>();
        /// <summary>
        /// Keyed like "GET /api/vehicle/makes"; any request not found here gets a 404 with an empty
        /// body.
        /// </summary>
        private readonly Dictionary<string, (int Status, string Body)> _answers = new Dictionary<string, (int, string)>();
        private readonly DataService _dataService;
        private readonly FakeSession _session = new FakeSession();
        /// <summary>
        /// Captured before Configure changes the static settings, so Dispose can put them back.
        /// </summary>
        private readonly (string Host, int Port, string Api) _previous = (DataService.BaseServerUrl, DataService.BaseServerPort, DataService.BaseApiUrl);

        public DataServiceTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own listener, port
            // and request list.
            int port = FreePort();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // The serving loop is started without being awaited; it ends when the listener closes.
            _ = Serve();
            DataService.Configure("127.0.0.1", port, "api");
            _dataService = new DataService(_session, new FakeCulture(), new FakeStorage());
        }

        [Fact]
        public async Task Get_builds_url_query_and_headers_and_reads_envelope()
        {
            _session.Current = new UserSession("u1", "token-1", "EG");
            _answers["GET /api/vehicle/makes"] = (200, "{\"successCode\":0,\"data\":[\"Kia\",\"BMW\"]}");

            // The anonymous object's properties become the query string; the space in "a b" is
            // encoded on the wire and decoded back by the listener.
            BaseResponse<List<string>> response = await _dataService.Get<List<string>>("vehicle", "makes", new { yearFrom = 2020, name = "a b" });

            Assert.Equal(new[] { "Kia", "BMW" }, response.Data);
            HttpListenerRequest request = _requests.Single();
            Assert.Equal("/api/vehicle/makes", request.Url.AbsolutePath);
            Assert.Equal("2020", request.QueryString["yearFrom"]);
            Assert.Equal("a b", request.QueryString["name"]);
            // Authorization comes from the session token and Accept-Language from FakeCulture's en
            // culture.
            Assert.Equal("Bearer token-1", request.Headers["Authorization"]);
            Assert.Equal("en", request.Headers["Accept-Language"]);
        }

        [Fact]
        public async Task Failure_code_throws_unless_allowed()
        {
            _answers["POST /api/identity/register"] = (200, "{\"successCode\":101,\"message\":\"not verified\"}");

            BusinessException error = await Assert.ThrowsAsync<BusinessException>(() => _dataService.Post<string>("identity", "register", new { a = 1 }));
            Assert.Equal(101, error.ErrorCode);

            // The last argument lists success codes to accept, so code 101 comes back as a
            // response instead of an exception.
            BaseResponse<string> allowed = await _dataService.Post<string>("identity", "register", new { a = 1 }, null, new List<int> { 101 });
            Assert.Equal(101, allowed.SuccessCode);
        }

        [Fact]
        public async Task Http_error_without_envelope_becomes_business_exception_and_401_is_unauthorised()
        {
            _answers["GET /api/vehicle/missing"] = (404, string.Empty);
            _answers["GET /api/vehicle/secret"] = (401, string.Empty);

            // With no JSON envelope the HTTP status becomes the error code, while a 401 produces
            // an exception type that is checked only by name.
            BusinessException notFound = await Assert.ThrowsAsync<BusinessException>(() => _dataService.Get<string>("vehicle", "missing"));
            Assert.Equal(404, notFound.ErrorCode);
            Exception unauthorised = await Assert.ThrowsAnyAsync<Exception>(() => _dataService.Get<string>("vehicle", "secret"));
            Assert.Equal("UnauthorizedException", unauthorised.GetType().Name);
        }

        [Fact]
        public async Task Form_post_sends_urlencoded_pairs_and_reads_oauth_token()
        {
            _answers["POST /api/identity/login"] = (200, "{\"access_token\":\"abc\",\"token_type\":\"bearer\"}");

            // The anonymous object is sent as URL-encoded pairs, so the space in the password
            // becomes +; the OAuth access_token field is read into AccessToken, and the missing
            // successCode reads as 0.
            BaseResponse<object> response = await _dataService.PostForm<object>("identity", "login", new { username = "me", password = "p w" });

            Assert.Equal("abc", response.AccessToken);
            Assert.Equal(0, response.SuccessCode);
            Assert.Equal("application/x-www-form-urlencoded", _requests.Single().ContentType);
            Assert.Equal("username=me&password=p+w", _lastBody);
        }

        [Fact]
        public async Task Cache_source_answers_from_memory_after_first_call()
        {
            _answers["GET /api/vehicle/years"] = (200, "{\"successCode\":0,\"data\":[\"2020\"]}");

            // Cache answers from memory after the first fetch, so only one request reaches the
            // listener.
            await _dataService.Get<List<string>>("vehicle", "years", dataSource: DataSource.Cache);
            BaseResponse<List<string>> second = await _dataService.Get<List<string>>("vehicle", "years", dataSource: DataSource.Cache);

            Assert.Single(_requests);
            Assert.Equal("2020", second.Data.Single());
        }

        [Fact]
        public async Task Local_storage_source_answers_from_storage_only_when_caching()
        {
            _answers["GET /api/vehicle/my_vehicles"] = (200, "{\"successCode\":0,\"data\":[\"V-1\"]}");
            _answers["GET /api/vehicle/specs"] = (200, "{\"successCode\":0,\"data\":[\"S-1\"]}");

            // The fifth argument decides whether the answer is stored. With false, both
            // my_vehicles calls reach the server; with true, only the first specs call does, three
            // requests in all, and the second specs answer comes from local storage.
            await _dataService.Get<List<string>>("vehicle", "my_vehicles", null, null, false, DataSource.LocalStorage);
            await _dataService.Get<List<string>>("vehicle", "my_vehicles", null, null, false, DataSource.LocalStorage);
            await _dataService.Get<List<string>>("vehicle", "specs", null, null, true, DataSource.LocalStorage);
            BaseResponse<List<string>> stored = await _dataService.Get<List<string>>("vehicle", "specs", null, null, true, DataSource.LocalStorage);

            Assert.Equal(3, _requests.Count);
            Assert.Equal("S-1", stored.Data.Single());
        }

        [Fact]
        public async Task Reactive_models_are_read_and_sent_with_every_public_property()
        {
            _answers["POST /api/vehicle/edit"] = (200, "{\"successCode\":0,\"data\":{\"Code\":\"V-7\"}}");

            // Car derives from ReactiveObject; the body is only checked for containing V-8,
            // because more than Code may be serialized.
            BaseResponse<Car> response = await _dataService.Post<Car>("vehicle", "edit", new Car { Code = "V-8" });

            Assert.Equal("V-7", response.Data.Code);
            Assert.Contains("V-8", _lastBody);
        }

        public sealed class Car : ReactiveUI.ReactiveObject
        {
            public string Code { get; set; }
        }

        /// <summary>
        /// Holds only the most recent request body, so a test must read it right after the request
        /// it wants.
        /// </summary>
        private string _lastBody;

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContextAsync throws once the listener is closed, which ends the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // The request and its body are stored before the response is written, so both are
                // present by the time the client's call returns.
                _requests.Add(context.Request);
                using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                {
                    _lastBody = await reader.ReadToEndAsync();
                }

                string key = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                (int status, string body) = _answers.TryGetValue(key, out var answer) ? answer : (404, string.Empty);
                context.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the socket is closed at once so
            // HttpListener can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
            DataService.Configure(_previous.Host, _previous.Port, _previous.Api);
        }
    }

    internal sealed class FakeSession : ISessionManager
    {
        public UserSession Current { get; set; } = new UserSession();

        public Task<UserSession> GetCurrentSession() => Task.FromResult(Current);

        public Task StartSession(UserSession session)
        {
            Current = session;
            return Task.CompletedTask;
        }

        public void EndSession() => Current = new UserSession();

        /// <summary>
        /// Expiry is treated as being anonymous; no token is inspected.
        /// </summary>
        public Task<bool> IsSessionExpired() => Task.FromResult(Current.IsAnonymous);

        public Task<bool> IsAnonymousSession() => Task.FromResult(Current.IsAnonymous);
    }

    internal sealed class FakeCulture : ICultureManager
    {
        public CultureInfo CurrentCulture { get; set; } = new CultureInfo("en");

        public IEnumerable<CultureInfo> SupportedCultures => new[] { new CultureInfo("ar"), new CultureInfo("en") };

        public IEnumerable<Language> SupportedLanguages => new[] { Language.Arabic, Language.English };

        public Language CurrentLanguage => Language.English;

        public string CurrentCountryIso2 { get; set; } = "EG";

        public event EventHandler CultureChanged;
    }

    internal sealed class FakeStorage : IStorageManager
    {
        private readonly Dictionary<string, string> _items = new Dictionary<string, string>();

        /// <summary>
        /// Values are kept as JSON text; a missing key gives default(T) and the secure flag is
        /// ignored.
        /// </summary>
        public Task<T> GetItemAsync<T>(string key, bool secure = false) =>
            Task.FromResult(_items.TryGetValue(key, out string json) ? Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json) : default);

        public Task SetItemAsync<T>(string key, T value, bool secure = false)
        {
            _items[key] = Newtonsoft.Json.JsonConvert.SerializeObject(value);
            return Task.CompletedTask;
        }

        public Task DeleteItemAsync(string key)
        {
            _items.Remove(key);
            return Task.CompletedTask;
        }
    }
}
