/*
 * Collects Xamarin.Forms internal performance timings with a stopwatch-based provider and writes
 * the totals to debug output. EnsureInitialized installs the provider once per process. DebugStats
 * reports only when it is handed that provider type. Each Start/Stop pair adds its milliseconds to
 * a running total for its key.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Core.FE.XAM
{
    public static class PerformanceExtensions
    {
        private static int _initialized;

        public static void EnsureInitialized()
        {
            // Interlocked.Exchange lets only the first caller install the provider, even when
            // calls arrive at the same time.
            if (Interlocked.Exchange(ref _initialized, 1) == 0)
            {
                Performance.SetProvider(new StopwatchPerformanceProvider());
            }
        }

        public static void DebugStats(IPerformanceProvider provider)
        {
            if (provider is StopwatchPerformanceProvider stopwatchProvider)
            {
                Debug.WriteLine(stopwatchProvider.Report());
            }
        }

        private sealed class StopwatchPerformanceProvider : IPerformanceProvider
        {
            private readonly ConcurrentDictionary<string, Stopwatch> _running = new ConcurrentDictionary<string, Stopwatch>();
            private readonly ConcurrentDictionary<string, long> _elapsed = new ConcurrentDictionary<string, long>();

            public void Start(string reference, string tag = null, string path = null, string member = null)
            {
                // A second Start with the same key before its Stop replaces the running stopwatch,
                // so the earlier interval is lost.
                _running[Key(reference, tag, path, member)] = Stopwatch.StartNew();
            }

            public void Stop(string reference, string tag = null, string path = null, string member = null)
            {
                string key = Key(reference, tag, path, member);
                // A Stop with no matching Start is ignored.
                if (_running.TryRemove(key, out Stopwatch stopwatch))
                {
                    stopwatch.Stop();
                    // Totals accumulate across pairs: two timings of 12 ms and 30 ms under one key
                    // are reported as 42 ms.
                    _elapsed.AddOrUpdate(key, stopwatch.ElapsedMilliseconds, (_, total) => total + stopwatch.ElapsedMilliseconds);
                }
            }

            public string Report()
            {
                var builder = new StringBuilder();
                // Entries are listed in key order, one line each.
                foreach (var pair in _elapsed.OrderBy(p => p.Key))
                {
                    builder.AppendLine($"{pair.Key}: {pair.Value} ms");
                }

                return builder.ToString();
            }

            private static string Key(string reference, string tag, string path, string member) =>
                string.Join("|", new[] { reference, path, member, tag }.Where(part => !string.IsNullOrEmpty(part)));
        }
    }
}
