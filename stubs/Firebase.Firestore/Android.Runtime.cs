// Stand-in for Android.Runtime.JavaDictionary<K,V> and JavaList<T> of Mono.Android: the Java map and list that
// Firestore data is written with and read back as. Kept here (not in stubs/Android) because only Firestore data uses them.
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public class JavaDictionary<K, V> : Java.Lang.Object, IDictionary<K, V>
    {
        /// <summary>
        /// The entries live only in this .NET Dictionary, whereas the Mono.Android class wraps a
        /// java.util.HashMap that holds them.
        /// </summary>
        private readonly Dictionary<K, V> _items;
        public JavaDictionary() { _items = new Dictionary<K, V>(); }
        public JavaDictionary(IDictionary<K, V> items) { _items = new Dictionary<K, V>(items); }
        public V this[K key] { get => _items[key]; set => _items[key] = value; }
        public ICollection<K> Keys => _items.Keys;
        public ICollection<V> Values => _items.Values;
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(K key, V value) => _items.Add(key, value);
        public void Add(KeyValuePair<K, V> item) => _items.Add(item.Key, item.Value);
        public void Clear() => _items.Clear();
        public bool Contains(KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>)_items).Contains(item);
        public bool ContainsKey(K key) => _items.ContainsKey(key);
        public void CopyTo(KeyValuePair<K, V>[] array, int index) => ((ICollection<KeyValuePair<K, V>>)_items).CopyTo(array, index);
        public bool Remove(K key) => _items.Remove(key);
        public bool Remove(KeyValuePair<K, V> item) => ((ICollection<KeyValuePair<K, V>>)_items).Remove(item);
        public bool TryGetValue(K key, out V value) => _items.TryGetValue(key, out value);
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public class JavaList<T> : Java.Lang.Object, IList<T>
    {
        /// <summary>
        /// The items live only in this .NET List, whereas the Mono.Android class wraps a
        /// java.util.ArrayList that holds them.
        /// </summary>
        private readonly List<T> _items;
        public JavaList() { _items = new List<T>(); }
        public JavaList(IEnumerable<T> items) { _items = new List<T>(items); }
        public T this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int index) => _items.CopyTo(array, index);
        public int IndexOf(T item) => _items.IndexOf(item);
        public void Insert(int index, T item) => _items.Insert(index, item);
        public bool Remove(T item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
