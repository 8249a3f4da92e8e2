// Stand-in for Microsoft.AppCenter (with .Analytics and .Crashes): an analytics service, the calls are recorded in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
        None = 99
    }

    public static class AppCenter
    {
        private static readonly List<string> _calls = new List<string>();

        public static LogLevel LogLevel { get; set; } = LogLevel.Assert;

        public static bool Configured { get; private set; }

        public static string UserId { get; private set; }

        public static IReadOnlyList<string> Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToArray();
                }
            }
        }

        /// <summary>
        /// appSecret is ignored here and nothing is sent, whereas App Center uses it to start the
        /// services.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            Record($"Start {string.Join(", ", services.Select(service => service.Name))}");
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Record($"SetUserId {userId ?? "(null)"}");
        }

        internal static void Record(string call)
        {
            lock (_calls)
            {
                _calls.Add(call);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// properties is ignored here, whereas App Center attaches them to the error report.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AppCenter.Record($"Crashes.TrackError {exception.GetType().Name}: {exception.Message}");
    }
}
