/*
 * Supplies an observable group type for grouped list binding, plus two internal helpers. One is a
 * cache of reusable change-notification argument instances, and the other is a debugger display
 * proxy that shows a collection's contents as an array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Dalberex.Common.Common
{
    /// <summary>
    /// Used as a Grouping Collection, without requiring an external library
    /// </summary>
    public sealed class Grouping<TKey, TItem> : ObservableCollection<TItem>, IGrouping<TKey, TItem>
    {
        public Grouping(TKey key, IEnumerable<TItem> items)
        {
            Key = key;
            foreach (var item in items)
            {
                // Adding to the protected Items list bypasses InsertItem, so filling the group
                // here raises no CollectionChanged or PropertyChanged events.
                this.Items.Add(item);
            }
        }

        public TKey Key { get; }
        /// <summary>
        /// Returns the same underlying list the group enumerates, typed as a sequence.
        /// </summary>
        public IEnumerable<TItem> Value => Items;
    }

    internal static class EventArgsCache
    {
        internal static readonly PropertyChangedEventArgs CountPropertyChanged = new PropertyChangedEventArgs("Count");
        internal static readonly PropertyChangedEventArgs IndexerPropertyChanged = new PropertyChangedEventArgs("Item[]");
        internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
    }

    internal sealed class CollectionDebugView<T>
    {
        private readonly ICollection<T> _collection;

        public CollectionDebugView(ICollection<T> collection)
        {
            // A null collection fails at construction rather than when the debugger reads Items.
            _collection = collection ?? throw new ArgumentNullException("collection");
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get
            {
                // Snapshots the current contents into a new array sized to Count, so the debugger
                // lists the elements directly.
                T[] array = new T[_collection.Count];
                _collection.CopyTo(array, 0);
                return array;
            }
        }
    }
}
