// Stand-in for Xamarin.Forms' Android platform (Forms.Init): platform services, device info and resources, with no renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalberex.Host
{
    public static class HeadlessPlatform
    {
        private static readonly HttpClient _http = new HttpClient();

        public static MainLoop Loop { get; private set; }

        public static string DataDirectory { get; private set; }

        public static event Action<string> DeviceCall;

        public static void Init(MainLoop loop, string dataDirectory)
        {
            Loop = loop;
            DataDirectory = dataDirectory;
            Directory.CreateDirectory(dataDirectory);
            HttpWatch.Start();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            // This stub always reports a phone, where Xamarin.Forms on Android derives the idiom
            // from the device's screen configuration.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesStore());
            var mainThreadScheduler = new SynchronizationContextScheduler(loop.Context, false);
            RxApp.MainThreadScheduler = mainThreadScheduler;
            // Under a test runner ReactiveUI keeps this scheduler per thread, so the main loop's own
            // thread is given it too, as the app's main thread has it on a device.
            loop.Invoke(() => RxApp.MainThreadScheduler = mainThreadScheduler);
        }

        internal static void Record(string call)
        {
            DeviceCall?.Invoke(call);
        }

        private static string Hex(byte[] hash)
        {
            var text = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                text.Append(b.ToString("x2"));
            }

            return text.ToString();
        }

        private sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Loop.IsMainThread;

            /// <summary>
            /// The theme is fixed to Light in this stub, where Xamarin.Forms on Android reads the
            /// system's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                Loop.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new LoopTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
            }

            public string GetMD5Hash(string input)
            {
                return Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro:
                        return 10;
                    case NamedSize.Medium:
                        return 18;
                    case NamedSize.Large:
                        return 22;
                    case NamedSize.Body:
                    case NamedSize.Subtitle:
                        return 16;
                    case NamedSize.Caption:
                        return 12;
                    case NamedSize.Header:
                        return 96;
                    case NamedSize.Title:
                        return 24;
                    case NamedSize.Default:
                        return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
                    default:
                        return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await _http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false) : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                return new IsolatedStorage(Path.Combine(DataDirectory, "isolated"));
            }

            /// <summary>
            /// This stub only records the URI, where Xamarin.Forms on Android starts an activity to
            /// open it.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                Record($"open-uri {uri}");
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Loop.StartTimer(interval, callback);
            }

            public void QuitApplication()
            {
                Record("quit-application");
            }

            /// <summary>
            /// This stub always reports a zero size, where Xamarin.Forms on Android measures the
            /// platform view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(Size.Zero);
            }
        }

        private sealed class HostDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Screen size and scaling are fixed here, where Xamarin.Forms on Android reads the
            /// display metrics; the scaled size is 1080 / 2.75 by 2340 / 2.75.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

            public override double ScalingFactor => 2.75;
        }

        private sealed class LoopTicker : Ticker
        {
            private int _generation;

            protected override void EnableTimer()
            {
                var generation = ++_generation;
                Loop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (generation != _generation)
                    {
                        return false;
                    }

                    SendSignals();
                    return generation == _generation;
                }, true);
            }

            protected override void DisableTimer()
            {
                _generation++;
            }
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
                resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
                resources[Device.Styles.BodyStyleKey] = LabelStyle(14);
                resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
                resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
                resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
                return resources;
            }

            private static Style LabelStyle(double size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                return style;
            }
        }

        private sealed class PropertiesStore : IDeserializer
        {
            private static readonly Type[] _knownTypes = { typeof(string[]), typeof(DateTime), typeof(Guid) };

            private static string FilePath => Path.Combine(DataDirectory, "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath))
                {
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
                }

                using (var stream = File.OpenRead(FilePath))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>), _knownTypes);
                    return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                using (var stream = File.Create(FilePath))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>), _knownTypes);
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                }

                return Task.CompletedTask;
            }
        }

        private sealed class IsolatedStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            public IsolatedStorage(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Path.Combine(_root, path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Path.Combine(_root, path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Path.Combine(_root, path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(_root, path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return OpenFileAsync(path, mode, access, FileShare.Read);
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Path.Combine(_root, path), mode, access, share));
            }
        }
    }
}
