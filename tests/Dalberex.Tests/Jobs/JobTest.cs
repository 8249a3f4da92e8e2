/*
 * The harness every job test runs on. Start merges seeded answers into the example backend data
 * and starts BackendServer on a loopback port chosen once per process. It then writes device files
 * that decide whether the app launches fresh, as a guest or with a stored session, resets the
 * app's static state and boots the app in a HostSession. See and Sent poll the screen and the
 * server's request log, and Dispose tears everything down in order. The port, the environment
 * variable and the app statics are process-wide, so tests on this base must run one at a time,
 * which JobsCollection enforces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Core.FE.XAM.Services;
using Dalberex.Backend;
using Dalberex.Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using ReactiveUI;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Dalberex.Tests.Jobs
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection, on
    /// top of the serial order within it.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class JobsCollection
    {
        public const string Name = "Jobs";
    }

    public abstract class JobTest : IDisposable
    {
        protected const string Driver = "UberDriver";
        protected const string Owner = "CarOwner";
        protected const string Guest = "guest";

        /// <summary>
        /// Chosen once and shared by every test, since PointAtBackend publishes it in an
        /// environment variable when the module loads.
        /// </summary>
        private static readonly int _port = FreePort();
        /// <summary>
        /// Unique per test instance; the Guid "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dalberex-job-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured at construction and restored in Dispose, so a scheduler swapped during a run
        /// does not carry into the next test.
        /// </summary>
        private readonly IScheduler _mainThreadScheduler = RxApp.MainThreadScheduler;

        /// <summary>
        /// Success envelope with Data true, seeded for calls that only need to succeed.
        /// </summary>
        protected static readonly object Ok = new { SuccessCode = 0, Data = true };

        protected HostSession Phone { get; private set; }

        protected BackendServer Server { get; private set; }

        /// <summary>
        /// Runs when the test assembly loads, before any test; reading _port here triggers the
        /// static initializer, so FreePort has already run.
        /// </summary>
        [ModuleInitializer]
        internal static void PointAtBackend()
        {
            Environment.SetEnvironmentVariable("DALBEREX_SERVER", $"127.0.0.1:{_port}");
        }

        /// <summary>
        /// Same unsigned token shape as the login tests, always for user u-1001 in EG, with only
        /// role and name varying; owner_tiers is itself a JSON string inside a claim.
        /// </summary>
        protected static string Token(string role, string name = "Sam") =>
            $"{Encode(new { alg = "none", typ = "JWT" })}.{Encode(new { sub = "u-1001", preferred_username = "+201000000001", name, last_name = "Tester", email = "sam@example.com", phone_number = "+201000000001", phone_number_verified = "true", country_code = "EG", terms_acceptance_date = "1/15/2026 10:00:00 AM", role, owner_tiers = "[{\"tier_category\":0,\"category_name\":\"Bronze\"},{\"tier_category\":2,\"category_name\":\"Gold\"}]", exp = 4102444800 })}.";

        /// <summary>
        /// Wraps data in the success envelope and returns the (call, answer) pair that Start takes
        /// as a seed.
        /// </summary>
        protected static (string, object) Answer(string call, object data) => (call, new { SuccessCode = 0, Data = data });

        protected string Start(string user = null, params (string Call, object Answer)[] seeds)
        {
            // The example data is found by walking up from the output folder, so the tests work
            // from any build directory beneath it.
            var data = JObject.Parse(File.ReadAllText(FindUp("stubs/Backend/example-data.json")));
            foreach (var (call, answer) in seeds)
            {
                // A call reads "VERB path"; e.g. "GET identity/switch_role" becomes the key "GET
                // /api/identity/switch_role", while "GET /x" keeps its path as "GET /x". A call
                // without a space makes Substring throw.
                var space = call.IndexOf(' ');
                var path = call.Substring(space + 1);
                // Indexer assignment replaces any example entry under the same key, so seeds
                // override the defaults.
                data[call.Substring(0, space) + (path.StartsWith("/") ? " " : " /api/") + path] = JToken.FromObject(answer);
            }

            Directory.CreateDirectory(_folder);
            var dataFile = Path.Combine(_folder, "seeds.json");
            File.WriteAllText(dataFile, data.ToString());
            Server = BackendServer.Start(_port, dataFile);

            var device = Path.Combine(_folder, "device");
            Directory.CreateDirectory(device);
            // A null user writes no files (first launch); Guest writes only settings with a null
            // UserId; any other value also stores a session whose token carries that role.
            if (user != null)
            {
                var loggedIn = user != Guest;
                Store(device, "preferences.json", "UserSettings", new { IsFirstTime = false, UserId = loggedIn ? "u-1001" : null });
                if (loggedIn)
                {
                    Store(device, "securestorage.json", "UserSession", new { UserId = "u-1001", Token = Token(user), UserCountry = "EG" });
                }
            }

            // Forces the Settings type initializer to run before BaseApiUrl and CaseStrategy are
            // read for DataService.
            RuntimeHelpers.RunClassConstructor(typeof(global::Dalberex.Common.Settings.Settings).TypeHandle);
            DataService.Configure("127.0.0.1", _port, global::Dalberex.Common.Settings.Settings.BaseApiUrl, global::Dalberex.Common.Settings.Settings.CaseStrategy);
            var app = Type.GetType("Dalberex.App, Dalberex", true);
            // Nulls the app's cached container and sets first run again by reflection; together
            // with the container locator reset and the cleared StateManager, each test boots as if
            // in a new process. Type.GetType with throwOnError true fails at once if the app type
            // is missing.
            app.GetField("_singletonContainer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            app.GetField("_firstRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            ContainerLocator.ResetContainer();
            Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.DeleteAll();
            // AppStart.Create is looked up whatever its visibility and invoked with each session
            // to build the Application.
            var create = typeof(HostSession).Assembly.GetType("Dalberex.Host.AppStart").GetMethod("Create", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            Phone = HostSession.Start(session => (Application)create.Invoke(null, new object[] { session }), device);
            // Returns the first screen dump.
            return Phone.Screen();
        }

        protected string See(params string[] texts)
        {
            // Waits for each text in order and returns the screen as of the last wait; an empty
            // array throws on texts[0].
            var screen = Phone.WaitFor(texts[0]);
            foreach (var text in texts.Skip(1))
            {
                screen = Phone.WaitFor(text);
            }

            return screen;
        }

        protected ReceivedRequest Sent(string verb, string path)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                // Compares the path without its query string against "/api/" plus the given path
                // and takes the last match, so a repeated request yields its latest copy.
                var hit = Server.Requests.LastOrDefault(r => r.Verb == verb && r.Path.Split('?')[0] == "/api/" + path);
                if (hit != null)
                {
                    return hit;
                }

                if (DateTime.UtcNow > end)
                {
                    var sent = string.Join("\n", Server.Requests.Select(r => $"{r.Verb} {r.Path} {r.Body}"));
                    // On timeout the failure lists every request the server saw, the phone's notes
                    // and the current screen.
                    throw new Xunit.Sdk.XunitException($"The app did not send {verb} /api/{path}. It sent:\n{sent}\nNotes:\n{string.Join("\n", Phone.Notes)}\n{Phone.Screen()}");
                }

                // Polls every 50 ms within the ten-second window.
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// extra is serialized twice: first to a string, which then becomes the extra_params field
        /// of the payload; the title "News " plus type is what the tests wait for.
        /// </summary>
        protected string Push(string type, object extra) =>
            Phone.Push(JsonConvert.SerializeObject(new { type, title = "News " + type, body = "Body " + type, extra_params = JsonConvert.SerializeObject(extra) }));

        public void Dispose()
        {
            try
            {
                // Open popups are closed on the main thread before the session is disposed.
                Phone?.OnMain(() => PopupNavigation.Instance.PopAllAsync(false));
                Phone?.Dispose();
            }
            finally
            {
                // These steps still run when disposing the phone throws, so the scheduler, server
                // and folder get reset.
                RxApp.MainThreadScheduler = _mainThreadScheduler;
                Server?.Dispose();
                try
                {
                    // An IOException, such as from a locked file, is swallowed; other exceptions
                    // still surface.
                    Directory.Delete(_folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Writes a one-entry dictionary whose value is the JSON text of value, so the object is
        /// stored as a JSON string inside JSON.
        /// </summary>
        private static void Store(string folder, string file, string key, object value)
        {
            File.WriteAllText(Path.Combine(folder, file), JsonConvert.SerializeObject(new Dictionary<string, string> { [key] = JsonConvert.SerializeObject(value) }));
        }

        /// <summary>
        /// Base64url without padding, the encoding JWT segments use.
        /// </summary>
        private static string Encode(object part) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(part))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Binding port 0 makes the OS assign a free loopback port, which is read back before the
        /// listener stops.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindUp(string relative)
        {
            // Walks from the output folder up to the root; throws FileNotFoundException naming the
            // relative path if no folder on the way holds it.
            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var path = Path.Combine(folder.FullName, relative);
                if (File.Exists(path))
                {
                    return path;
                }
            }

            throw new FileNotFoundException(relative);
        }
    }
}
