/*
 * Presents an existing IDictionary through the same interface: reads are forwarded, and every
 * mutating member throws System.Data's ReadOnlyException. The wrapped dictionary is held by
 * reference, not copied, so changes made through the original show through here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace TORLAFEN
{
	public class ReadOnlyDictionary<TKey,TValue> : IDictionary<TKey, TValue>
	{
	    private readonly IDictionary<TKey, TValue> _dictionary;
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
        {
			_dictionary = dictionary;
        }        
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Hands out the wrapped dictionary's own key collection, not a copy; Values does the same.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return _dictionary.Keys; }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        /// <summary>
        /// Reads behave like the wrapped indexer, including its exception for a missing key; writes
        /// always throw.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return _dictionary[key];
            }
            set
            {
                throw new ReadOnlyException();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _dictionary.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        /// <summary>
        /// Reports true whatever the wrapped dictionary says, matching the throwing Add, Remove and
        /// Clear.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        public void Add(TKey key, TValue value)
        {
            throw new ReadOnlyException();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            throw new ReadOnlyException();
        }

        public void Clear()
        {
            throw new ReadOnlyException();
        }

        public bool Remove(TKey key)
        {
            throw new ReadOnlyException();
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new ReadOnlyException();
        }

        /// <summary>
        /// Enumeration is the wrapped dictionary's own, so its rules about changes during
        /// enumeration apply.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }
    }
}
