/*
 * Process-wide key/value store reached through one shared instance. It is backed by a concurrent
 * dictionary, so callers on several threads need no extra locking. Nothing is persisted.
 */
using System.Collections.Concurrent;
using Core.FE.XAM.Utilities;

namespace Core.FE.XAM.Managers
{
    public class StateManager
    {
        private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();

        public static StateManager Instance => Singleton<StateManager>.Instance;

        public void SetItem(string key, object value) => _items[key] = value;

        /// <summary>
        /// A null key returns null here, whereas SetItem and DeleteItem pass the key straight to
        /// the dictionary, which rejects null.
        /// </summary>
        public object GetItem(string key) => key != null && _items.TryGetValue(key, out object value) ? value : null;

        /// <summary>
        /// A missing key and a value of the wrong type both yield default(T).
        /// </summary>
        public T GetItem<T>(string key) => GetItem(key) is T value ? value : default;

        public void DeleteItem(string key) => _items.TryRemove(key, out _);

        public void DeleteAll() => _items.Clear();
    }
}
