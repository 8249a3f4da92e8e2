// Stand-in for Segment (Analytics.Xamarin): an analytics service, the calls are recorded in memory.
using System;
using System.Collections.Generic;
using Segment.Model;

namespace Segment
{
    public sealed class SegmentCall
    {
        internal SegmentCall(string kind, string userId, string name, IDictionary<string, object> properties, Options options)
        {
            Kind = kind;
            UserId = userId;
            Name = name;
            Properties = properties;
            Options = options;
        }

        public string Kind { get; }

        public string UserId { get; }

        public string Name { get; }

        public IDictionary<string, object> Properties { get; }

        public Options Options { get; }

        public override string ToString() => $"{Kind} {UserId} {Name}".TrimEnd();
    }

    public class Client
    {
        private readonly List<SegmentCall> _calls = new List<SegmentCall>();

        internal Client(string writeKey)
        {
            WriteKey = writeKey;
        }

        public string WriteKey { get; }

        public IReadOnlyList<SegmentCall> Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToArray();
                }
            }
        }

        public void Identify(string userId, IDictionary<string, object> traits, Options options) =>
            Record("Identify", userId, null, traits, options);

        public void Track(string userId, string eventName, Options options) => Track(userId, eventName, null, options);

        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new InvalidOperationException("Please supply a valid event to Track.");
            }

            Record("Track", userId, eventName, properties, options);
        }

        public void Alias(string previousId, string userId, Options options) =>
            Record("Alias", userId, previousId, null, options);

        private void Record(string kind, string userId, string name, IDictionary<string, object> properties, Options options)
        {
            if (string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(options?.AnonymousId))
            {
                throw new InvalidOperationException("Please supply a valid userId or anonymousId to " + kind + ".");
            }

            lock (_calls)
            {
                // Calls are only kept in this list and never sent over the network, unlike the
                // library's client, which queues them and uploads them to Segment's API.
                _calls.Add(new SegmentCall(kind, userId, name, properties, options));
            }
        }
    }

    public static class Analytics
    {
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey)
        {
            if (Client == null)
            {
                Client = new Client(writeKey);
            }
        }
    }
}

namespace Segment.Model
{
    public class Dict : Dictionary<string, object>
    {
        public new Dict Add(string key, object value)
        {
            base.Add(key, value);
            return this;
        }
    }

    public class Properties : Dict
    {
        public new Properties Add(string key, object value)
        {
            base.Add(key, value);
            return this;
        }
    }

    public class Options
    {
        public string AnonymousId { get; set; }

        public Dict Context { get; } = new Dict();
    }
}
