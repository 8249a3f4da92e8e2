// Stand-in for the app's own server: the document store, its seeds and the record of received requests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Dalberex.Backend
{
    public sealed record ReceivedRequest(string Verb, string Path, string Body);

    public sealed class BackendServer : IDisposable
    {
        private static readonly JsonSerializerOptions _formOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly WebApplication _app;
        private readonly Dictionary<string, string> _seeds;
        private readonly ConcurrentDictionary<string, string> _documents = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentQueue<ReceivedRequest> _requests = new ConcurrentQueue<ReceivedRequest>();
        private readonly TextWriter _log;

        private BackendServer(string url, string dataFile, TextWriter log)
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException($"The backend stand-in binds to loopback only, not {url}.");
            }

            _seeds = LoadSeeds(dataFile);
            _log = log;

            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            _app = builder.Build();
            _app.Run(HandleAsync);
        }

        public string Url => _app.Urls.First();

        public IReadOnlyList<ReceivedRequest> Requests => _requests.ToArray();

        public static BackendServer Start(int port, string dataFile) => Start($"http://127.0.0.1:{port}", dataFile, null);

        public static BackendServer Start(string url, string dataFile, TextWriter log)
        {
            var server = new BackendServer(url, dataFile, log);
            server._app.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        public void WaitForShutdown() => _app.WaitForShutdown();

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }

        private static Dictionary<string, string> LoadSeeds(string dataFile)
        {
            var seeds = new Dictionary<string, string>(StringComparer.Ordinal);
            if (string.IsNullOrEmpty(dataFile))
            {
                return seeds;
            }

            using var document = JsonDocument.Parse(File.ReadAllText(dataFile));
            foreach (var property in document.RootElement.EnumerateObject())
            {
                seeds[property.Name] = property.Value.GetRawText();
            }

            return seeds;
        }

        private async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            var verb = request.Method.ToUpperInvariant();
            var path = request.Path.Value ?? "/";
            var query = request.QueryString.Value ?? string.Empty;
            var body = await ReadBodyAsync(request);

            _requests.Enqueue(new ReceivedRequest(verb, path + query, body));
            _log?.WriteLine($"{verb} {path}{query} {body}".TrimEnd());

            if (verb != "GET")
            {
                if (string.IsNullOrEmpty(body))
                {
                    _documents.TryRemove(path, out _);
                }
                else
                {
                    _documents[path] = body;
                }
            }

            string answer;
            if ((query.Length > 0 && _seeds.TryGetValue($"{verb} {path}{query}", out answer))
                || _seeds.TryGetValue($"{verb} {path}", out answer))
            {
                await WriteAsync(context, answer);
            }
            else if (verb != "GET")
            {
                await WriteAsync(context, body);
            }
            else if (_documents.TryGetValue(path, out answer))
            {
                await WriteAsync(context, answer);
            }
            else
            {
                context.Response.StatusCode = (int)HttpStatusCode.NotFound;
            }
        }

        private static async Task<string> ReadBodyAsync(HttpRequest request)
        {
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                return JsonSerializer.Serialize(form.ToDictionary(field => field.Key, field => field.Value.ToString()), _formOptions);
            }

            using var reader = new StreamReader(request.Body);
            return await reader.ReadToEndAsync();
        }

        private static Task WriteAsync(HttpContext context, string document)
        {
            if (string.IsNullOrEmpty(document))
            {
                return Task.CompletedTask;
            }

            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(document);
        }
    }
}
