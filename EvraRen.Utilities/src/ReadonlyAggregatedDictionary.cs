/*
 * Presents several dictionaries as one read-only dictionary without copying them, so later changes
 * to them show through. Lookups search the dictionaries in the order given and stop at the first
 * hit, so an earlier dictionary hides a duplicate key in a later one. Keys, Values, Count and
 * enumeration instead concatenate every dictionary, duplicates included. With {a:1} and {a:2,
 * b:3}, this["a"] is 1, Count is 3 and Keys yields a, a, b.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A dictionary-like collection that is composed of multiple dictionaries.
    /// </summary>
    public class ReadonlyAggregatedDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue>[] _dicts;


        /// <summary>
        /// Rejects a null array, an empty one or any null entry, so the other members can use every
        /// element without checks.
        /// </summary>
        public ReadonlyAggregatedDictionary(params IDictionary<TKey, TValue>[] dicts)
        {
            if (dicts == null)
                throw new ArgumentNullException("dicts");
            if (dicts.Length == 0)
                throw new ArgumentException("At least one dictionary must be present.", "dicts");
            if (dicts.Any(dict => dict == null))
                throw new ArgumentNullException("dicts", "Dictionaries must not be null.");

            _dicts = dicts;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            foreach (var dictionary in _dicts)
            {
                if (dictionary.TryGetValue(key, out value))
                    return true;
            }
            value = default(TValue);
            return false;
        }

        public bool ContainsKey(TKey key)
        {
            return _dicts.Any(a => a.ContainsKey(key));
        }

        public IEnumerable<TKey> Keys
        {
            // Evaluated lazily, so each enumeration reflects the current contents of the
            // dictionaries.
            get { return _dicts.SelectMany(a => a.Keys); }
        }

        public IEnumerable<TValue> Values
        {
            get { return _dicts.SelectMany(a => a.Values); }
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (TryGetValue(key, out value))
                    return value;

                throw new KeyNotFoundException();
            }
        }

        public int Count
        {
            get { return _dicts.Sum(a => a.Count); }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (var dictionary in _dicts)
            {
                foreach (var item in dictionary)
                {
                    yield return item;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
