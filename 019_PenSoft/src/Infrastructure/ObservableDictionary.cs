/*
 * Keeps entries in a Dictionary for lookup and in a parallel key List for the order they were
 * added in, and raises CollectionChanged after each add, replace, remove or non-empty clear. Each
 * mutator updates both stores before raising its event, so a handler that reads the dictionary
 * sees the new state. Event indexes are positions in the key list. Remove and replacing through
 * the indexer search that list linearly to find the index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PenSoft
{
    /// <summary>
    /// A dictionary that keeps the order entries were added in and tells listeners when entries
    /// are added, replaced, removed or cleared (the board lists, the page extras).
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        private readonly List<TKey> order = new List<TKey>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableDictionary()
        {
        }

        /// <summary>
        /// A copy of the entries (in their order) without the other's listeners.
        /// </summary>
        public ObservableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> entries)
        {
            foreach (KeyValuePair<TKey, TValue> entry in entries)
            {
                // A duplicate key throws here, before order is touched, so the copy fails without
                // listing the key twice.
                dictionary.Add(entry.Key, entry.Value);
                order.Add(entry.Key);
            }
        }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                TValue old;
                // An existing key keeps its position: the value is swapped in place and a Replace
                // with the new pair, the old pair and the key's index is raised. For example, with
                // keys a, b and c, setting b reports index 1.
                if (dictionary.TryGetValue(key, out old))
                {
                    dictionary[key] = value;
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old), order.IndexOf(key)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys
        {
            // A read-only wrapper over the live key list, so it reflects later adds and removes,
            // in order.
            get { return order.AsReadOnly(); }
        }

        public ICollection<TValue> Values
        {
            // Unlike Keys, this is a snapshot built at call time, and later changes do not show in
            // it.
            get { return order.ConvertAll(key => dictionary[key]).AsReadOnly(); }
        }

        public int Count
        {
            get { return order.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            // Adding to the dictionary first makes a duplicate key throw before order grows. The
            // new key is last, so its event index is Count - 1.
            dictionary.Add(key, value);
            order.Add(key);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value), order.Count - 1));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
                return false;
            // The index is taken before removal because the Remove event must report where the
            // entry was.
            int index = order.IndexOf(key);
            dictionary.Remove(key);
            order.RemoveAt(index);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value), index));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            // Removes only when the key is present and its value is equal under the default
            // comparer; the final Remove(key) raises the event.
            return dictionary.TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value) && Remove(item.Key);
        }

        public void Clear()
        {
            // An empty dictionary raises nothing; otherwise a single Reset stands for all the
            // removed entries.
            if (order.Count == 0)
                return;
            dictionary.Clear();
            order.Clear();
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return dictionary.TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<TKey, TValue> entry in this)
                array[arrayIndex++] = entry;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The key order is copied when enumeration starts, so adding entries inside a loop
            // over this dictionary does not disturb the loop.
            foreach (TKey key in order.ToArray())
                yield return new KeyValuePair<TKey, TValue>(key, dictionary[key]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
