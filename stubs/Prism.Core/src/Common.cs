// Stand-in for Prism.Core (Prism 8): parameters, active awareness.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        IEnumerable<T> GetValues<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public abstract class ParametersBase : IParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        protected ParametersBase(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return;
            }

            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(separator < 0 ? pair : pair.Substring(0, separator));
                string value = separator < 0 ? null : Uri.UnescapeDataString(pair.Substring(separator + 1).Replace('+', ' '));
                Add(key, value);
            }
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        public virtual void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        /// <summary>
        /// When an entry with the key can't be converted to T, this stub moves on to later entries
        /// with the same key and finally returns default, unlike Prism's GetValue, which throws
        /// InvalidCastException as soon as the first matching entry fails to convert.
        /// </summary>
        public T GetValue<T>(string key)
        {
            foreach (KeyValuePair<string, object> entry in _entries.Where(e => e.Key == key))
            {
                if (TryConvert(entry.Value, out T value))
                {
                    return value;
                }
            }

            return default;
        }

        public IEnumerable<T> GetValues<T>(string key)
        {
            foreach (KeyValuePair<string, object> entry in _entries.Where(e => e.Key == key))
            {
                if (TryConvert(entry.Value, out T value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Also tries every entry with the key, whereas Prism answers from the first matching entry
        /// only and returns false if that one can't be converted.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (KeyValuePair<string, object> entry in _entries.Where(e => e.Key == key))
            {
                if (TryConvert(entry.Value, out value))
                {
                    return true;
                }
            }

            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString()
        {
            return _entries.Count == 0 ? string.Empty
                : "?" + string.Join("&", _entries.Select(e => $"{Uri.EscapeDataString(e.Key)}={Uri.EscapeDataString(e.Value?.ToString() ?? string.Empty)}"));
        }

        private static bool TryConvert<T>(object source, out T value)
        {
            value = default;
            if (source is T typed)
            {
                value = typed;
                return true;
            }

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (source == null)
            {
                return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            }

            try
            {
                object converted;
                if (type.IsEnum)
                {
                    converted = source is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, source);
                }
                else if (source is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    converted = Convert.ChangeType(source, type, CultureInfo.InvariantCulture);
                }
                else
                {
                    return false;
                }

                value = (T)converted;
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is ArgumentException || exception is OverflowException)
            {
                return false;
            }
        }
    }
}
