using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace Dalberex.Common.Common
{
    /// <summary>
    /// An ObservableRangeCollection with bulk methods.
    /// Useful in databinding context, because it implements both INotifyCollectionChanged and INotifyPropertyChanged interfaces.
    /// </summary>
    /// <typeparam name="T">Type of the items in the collection</typeparam>
    [DebuggerTypeProxy(typeof(CollectionDebugView<>))]
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    public class ObservableRangeCollection<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
    {
        #region fields, delegates and events

        /// <summary>
        /// Subscribers are kept out of serialization by marking the backing field NonSerialized.
        /// </summary>
        [field: NonSerialized]
        protected virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is protected, so the interface gets explicit accessors that forward to it.
        /// This lets binding code subscribe through INotifyPropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        [MaybeNull]
        [DisallowNull]
        private SimpleMonitor _monitor;
        [NonSerialized]
        private int _blockReentrancyCount;
        [NonSerialized]
        private bool _skipRaisingEvents;

        [field: NonSerialized]
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region ctors

        /// <summary>
        /// Initializes a new instance of the ObservableCollection class.
        /// </summary>
        public ObservableRangeCollection() { }

        /// <summary>
        /// Initializes a new instance of the ObservableCollection class that contains
        /// elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">collection: The collection from which the elements are copied.</param>
        /// <exception cref="System.ArgumentNullException">The collection parameter cannot be null.</exception>
        public ObservableRangeCollection([AllowNull] IEnumerable<T> collection)
            : base(CreateCopy(collection, nameof(collection))) { }

        /// <summary>
        /// Initializes a new instance of the ObservableCollection class
        /// that contains elements copied from the specified list
        /// </summary>
        /// <param name="list">list: The list from which the elements are copied.</param>
        /// <exception cref="System.ArgumentNullException">The list parameter cannot be null.</exception>
        public ObservableRangeCollection([AllowNull] List<T> list)
             : base(CreateCopy(list, nameof(list))) { }


        #endregion

        /// <summary>Called by base class Collection&lt;T&gt; when the list is being cleared.</summary>
        protected override void ClearItems()
        {
            CheckReentrancy();
            // If an enclosing call has already set the flag, it stays set and this call raises no
            // events, leaving notification to that caller. Only the call that set the flag clears
            // it, in the finally below.
            var collectionWasModified = !_skipRaisingEvents;

            if (collectionWasModified)
            {
                _skipRaisingEvents = true;
            }

            try
            {
                base.ClearItems();
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }

            // This is true only when no enclosing call was suppressing events. Notices are sent
            // after the flag is cleared, so a handler's own changes raise their own events.
            if (!_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                // A Reset is raised instead of Remove because the cleared items are not captured.
                OnCollectionReset();
            }
        }

        /// <summary>Called by base class Collection&lt;T&gt; when an item is removed to list;</summary>
        /// <param name="index">The zero-based index of the item to be removed.</param>
        protected override void RemoveItem(int index)
        {
            CheckReentrancy();
            var removedItem = default(T);
            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;

                // The old item is read only when an event will be raised, since it is used for
                // nothing else.
                removedItem = base[index];
            }

            try
            {
                base.RemoveItem(index);
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }
            if (!_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);
            }
        }

        /// <summary>Called by base class Collection&lt;T&gt; when an item is added to list;</summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        protected override void InsertItem(int index, T item)
        {
            CheckReentrancy();
            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;
            }

            try
            {
                base.InsertItem(index, item);
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }
            if (!_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
            }
        }

        /// <summary>Called by base class Collection&lt;T&gt; when an item is set in list;</summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, T item)
        {
            CheckReentrancy();
            var originalItem = default(T);
            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;
                // The old value must be read before base.SetItem replaces it.
                originalItem = base[index];
            }

            try
            {
                base.SetItem(index, item);
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }

            if (!_skipRaisingEvents)
            {
                // A replace leaves the count unchanged, so no Count notice is sent.
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, originalItem, item, index);
            }
        }

        /// <summary>
        /// Clone from a collection into a list.
        /// Better performance when access by index .
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="paramName">Name of param for Exception.</param>
        /// <returns>
        /// Return a list cloned from collection.
        /// Otherwise, if collection is null, throw ArgumentNullException;
        /// </returns>
        /// <exception cref="System.ArgumentNullException">The collection parameter cannot be null.</exception>
        [return: NotNull]
        private static IList<T> CreateCopy([AllowNull] IEnumerable<T> collection, [DisallowNull]string paramName)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(paramName);
            }

            // A new list is built because Collection<T> wraps the list it is given without copying
            // it. This way, later changes to the caller's collection do not show up here.
            return new List<T>(collection);
        }

        [return: NotNull]
        private SimpleMonitor EnsureMonitorInitialized()
        {
            // A single monitor is created on first use and reused by every BlockReentrancy call.
            // Each Dispose of it undoes one increment.
            return _monitor ?? (_monitor = new SimpleMonitor(this));
        }

        /// <summary>
        /// Disallow reentrant attempts to change this collection. E.g. a event handler
        /// of the CollectionChanged event is trying to modify the collection.
        /// </summary>
        /// <returns>
        /// Return a SimpleMonitor whose Dispose method decrements "_blockReentrancyCount".
        /// </returns>
        [return: NotNull]
        protected IDisposable BlockReentrancy()
        {
            // The caller must dispose the returned monitor exactly once. Otherwise the count stays
            // raised and later changes can be refused.
            _blockReentrancyCount++;
            return EnsureMonitorInitialized();
        }

        /// <summary> Check and assert for reentrant attempts to change this collection.</summary>
        /// <exception cref="InvalidOperationException"> raised when changing the collection
        /// while another collection change is still being notified to other listeners </exception>
        /// <remarks>when _blockReentrancyCount lesser or equal to 0 then return directly </remarks>
        protected void CheckReentrancy()
        {
            if (_blockReentrancyCount <= 0)
            {
                return;
            }

            // we can allow changes if there's only one listener - the problem
            // only arises if reentrant changes make the original event args
            // invalid for later listeners.
            if (CollectionChanged?.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException("Cannot change ObservableCollection during a CollectionChanged event.");
            }
        }

        /// <summary>Raise PropertyChanged event to any listeners</summary>
        /// <param name="e"><see cref="PropertyChangedEventArgs"/></param>
        protected virtual void OnPropertyChanged([DisallowNull]PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        private void OnCountPropertyChanged()
        {
            OnPropertyChanged(EventArgsCache.CountPropertyChanged);
        }

        private void OnIndexerPropertyChanged()
        {
            OnPropertyChanged(EventArgsCache.IndexerPropertyChanged);
        }

        /// <summary> Raise CollectionChanged event to any listeners </summary>
        /// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/></param>
        protected virtual void OnCollectionChanged([DisallowNull]NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
            if (eventHandler == null)
            {
                return;
            }

            // The count is raised while handlers run, so any change a handler makes reaches
            // CheckReentrancy. It is lowered in finally so that a handler that throws does not
            // leave the collection refusing changes.
            _blockReentrancyCount++;
            try
            {
                eventHandler(this, e);
            }
            finally
            {
                _blockReentrancyCount--;
            }
        }

        /// <summary> Raise CollectionChanged event to any listeners</summary>
        /// <param name="action"><see cref="NotifyCollectionChangedAction"/></param>
        /// <param name="item"></param>
        /// <param name="index"></param>
        private void OnCollectionChanged([DisallowNull] NotifyCollectionChangedAction action, T item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }


        /// <summary> Raise CollectionChanged event to any listeners</summary>
        /// <param name="action"><see cref="NotifyCollectionChangedAction"/></param>
        /// <param name="items">Add or Remove item in collection</param>
        /// <param name="index">Index Of item in Collection</param>
        private void OnCollectionChanged([DisallowNull]NotifyCollectionChangedAction action, IList<T> items, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, (IList)items, index));
        }

        private void OnCollectionChanged([DisallowNull]NotifyCollectionChangedAction action, T item, int index, int oldIndex)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }

        #region Private Method


        /// <summary>
        /// Raises a CollectionChanged event to any listeners
        ///  with Action "Replace"
        /// </summary>
        /// <param name="action"><see cref="NotifyCollectionChangedAction"/></param>
        /// <param name="oldItem"></param>
        /// <param name="newItem"></param>
        /// <param name="index"></param>
        private void OnCollectionChanged([DisallowNull]NotifyCollectionChangedAction action, T oldItem, T newItem, int index)
        {
            // The event args constructor takes the new item before the old one, the reverse of
            // this method's parameters.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }

        /// <summary>
        /// Raises a CollectionChanged event to any listeners
        /// with Action "Replace"
        /// </summary>
        /// <param name="newItems"></param>
        /// <param name="oldItems"></param>
        /// <param name="index"></param>
        private void OnCollectionChanged([DisallowNull] NotifyCollectionChangedAction action, IList<T> newItems, IList<T> oldItems, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, (IList)newItems, (IList)oldItems, index));
        }

        /// <summary>
        /// Helper to raise a CollectionChanged event with action Reset.
        /// </summary>
        private void OnCollectionReset()
        {
            OnCollectionChanged(EventArgsCache.ResetCollectionChanged);
        }


        #endregion

        #region Public Methods

        public void AddRange([DisallowNull] IEnumerable<T> collection)
        {
            // Inserting at Count appends the items, with the same single Add notice as
            // InsertRange.
            InsertRange(Count, collection);
        }

        public void InsertRange(int index, [DisallowNull] IEnumerable<T> collection)
        {
            CheckReentrancy();

            // The source is copied to an array before any insert. It is then enumerated once, and
            // AddRange(this) works because the collection is not read while it grows.
            var data = collection.ToArray();

            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;
            }

            try
            {
                var i = index;
                for (int j = 0; j < data.Length; ++j)
                {
                    var item = data[j];
                    // The base method is called directly so no per-item events are raised. i++
                    // keeps the new items in source order, starting at index.
                    base.InsertItem(i++, item);
                }
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }

            // An empty source changes nothing and raises no notice. For a non-empty source, one
            // Add event carries every item with index as the position of the first one.
            if (data.Length > 0 && !_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Add, data, index);
            }
        }

        public virtual void MoveItem(int oldIndex, int newIndex)
        {
            CheckReentrancy();

            var removedItem = this[oldIndex];

            // The base methods are used so that no separate Remove and Add events are raised, only
            // the single Move event below. newIndex applies to the list after the item has been
            // taken out.
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, removedItem);

            // The item count is unchanged by a move, so only the indexer notice is sent.
            OnIndexerPropertyChanged();
            OnCollectionChanged(NotifyCollectionChangedAction.Move, removedItem, newIndex, oldIndex);
        }

        /// <summary>
        /// Removes a range of elements from the ObservableCollection.
        /// </summary>
        /// <param name="index">Start Index of item in collection</param>
        /// <param name="count">The number of elements to remove</param>
        /// <exception cref="ArgumentOutOfRangeException">The specified index cannot be less than zero.</exception>
        public virtual void RemoveRange(int index, int count)
        {
            CheckReentrancy();

            T[] items = null;
            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;

                // The removed items are copied before removal because the Remove event needs them.
                // With count zero or less nothing is removed and no event is raised.
                if (count > 0)
                {
                    items = new T[count];
                    for (int i = 0; i < count; ++i)
                    {
                        items[i] = this[index + i];
                    }
                }
            }
            try
            {
                var limit = count + index;
                for (var i = index; i < limit; i++)
                {
                    // Each removal shifts the later items left, so the same index is removed count
                    // times. For example, index 2 and count 3 removes at 2 three times, taking the
                    // items that were at 2, 3 and 4.
                    base.RemoveItem(index);
                }
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }

            if (count > 0 && !_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, items, index);
            }
        }


        public void ReplaceRange(int index, int count, [DisallowNull] IEnumerable<T> collection)
        {
            CheckReentrancy();

            T[] originalItems = null;
            T[] cloneItems = null;
            if (count > 0)
            {
                // Take(count) ignores any source items beyond count.
                cloneItems = collection.Take(count).ToArray();
                if (cloneItems.Length < count)
                {
                    throw new ArgumentException("The collection holds fewer items than count.", nameof(collection));
                }
            }

            var collectionWasModified = !_skipRaisingEvents;
            if (collectionWasModified)
            {
                _skipRaisingEvents = true;
                // Math.Max keeps the array length from going negative when count is negative. The
                // old values are read before base.SetItem overwrites them, because the Replace
                // event needs them.
                originalItems = new T[Math.Max(count, 0)];
                var limit = index + count;
                for (var i = index; i < limit; i++)
                {
                    var o = i - index;
                    originalItems[o] = this[i];
                }
            }
            try
            {
                var limit = index + count;
                for (var i = index; i < limit; ++i)
                {
                    var cloneIndex = i - index;
                        base.SetItem(i, cloneItems[cloneIndex]);
                }
            }
            finally
            {
                if (collectionWasModified)
                {
                    _skipRaisingEvents = false;
                }
            }

            if (count > 0 && !_skipRaisingEvents)
            {
                OnCountPropertyChanged();
                OnIndexerPropertyChanged();
                OnCollectionChanged(NotifyCollectionChangedAction.Replace, cloneItems, originalItems, index);
            }
        }

        #endregion

        #region Serialization

        [OnSerializing]
        private void OnSerializing([DisallowNull] StreamingContext context)
        {
            EnsureMonitorInitialized();
            // _blockReentrancyCount is not serialized, so its value travels in the monitor's
            // serialized field.
            _monitor._busyCount = _blockReentrancyCount;
        }

        [OnDeserialized]
        private void OnDeserialized([DisallowNull] StreamingContext context)
        {
            if (_monitor == null)
            {
                return;
            }
            // The count and the monitor's back reference are restored here because Collection is
            // marked NonSerialized. If no monitor was serialized, the count stays at zero.
            _blockReentrancyCount = _monitor._busyCount;
            _monitor.Collection = this;
        }

        #endregion

        #region IDisposable Support
        /// <summary>
        /// Protected implementation of Dispose(bool)
        /// <para>_monitor is set to null</para>
        /// </summary>
        /// <param name="disposing">
        /// <para>disposing == <see langword="false"/>, there is nothing to do because _monitor do not own any unmanaged resource.</para>
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _monitor?.Dispose();
                _monitor = null;
            }
        }

        /// <summary>
        /// Public implementation of Dispose pattern.
        /// <para> GC.SuppressFinalize(this); </para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizer; calls Dispose(false), which releases nothing
        /// because no unmanaged resources are held.
        /// </summary>
        ~ObservableRangeCollection()
        {
            Dispose(false);
        }


        #endregion

        [Serializable]
        private sealed class SimpleMonitor : IDisposable
        {
            [NonSerialized]
            internal ObservableRangeCollection<T> Collection;
            internal int _busyCount;

            public SimpleMonitor(ObservableRangeCollection<T> collection)
            {
                Collection = collection;
            }
            public void Dispose()
            {
                // This undoes one increment made by BlockReentrancy.
                Collection._blockReentrancyCount--;
            }
        }
    }

}
