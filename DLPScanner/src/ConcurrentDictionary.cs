using System;
using System.Collections.Generic;

namespace DLPScanner
{
    /// <summary>
    /// Implementation of generic dictionary that uses lock statement to synchronize its data accss. 
    /// </summary>
    public class ConcurrentDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        private object dictionaryLock = new Object();

        /// <summary>
        /// Exposed so callers can hold the same lock across several calls, such as a check followed
        /// by an add.
        /// </summary>
        public object DictionaryLock
        {
            get
            {
                return dictionaryLock;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys()
        {
            lock (dictionaryLock)
            {
                return dictionary.Keys;
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (dictionaryLock)
            {
                // Throws ArgumentException if the key already exists. Use the indexer to
                // overwrite.
                dictionary.Add(key, value);
            }
        }

        public void Clear()
        {
            lock (dictionaryLock)
            {
                dictionary.Clear();
            }
        }

        /// <summary>
        /// Checks if a particular key exists in the collection
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            lock (dictionaryLock)
            {
                return dictionary.ContainsKey(key);
            }
        }

        public bool Remove(TKey key)
        {
            lock (dictionaryLock)
            {
                return dictionary.Remove(key);
            }
        }

        public TValue this[TKey key]
        {
            set
            {
                lock (dictionaryLock)
                {
                    dictionary[key] = value;
                }
            }

            get
            {
                lock (dictionaryLock)
                {
                    // Throws KeyNotFoundException for a missing key. TryGetValue avoids that.
                    return dictionary[key];
                }
            }
        }

        /// <summary>
        /// Gets a value fron the collection by specified key
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (dictionaryLock)
            {
                // Check and read happen under one lock, so no other locked call can remove the key
                // in between.
                bool success = dictionary.ContainsKey(key);
                value = success ? dictionary[key] : default(TValue);
                return success;
            }
        }

        /// <summary>
        /// Gets the value by the specifed key and removes it from the colleciton
        /// </summary>
        public bool TryTakeValue(TKey key, out TValue value)
        {
            lock (dictionaryLock)
            {
                // Read and removal share one lock, so only one caller can take a given value. A
                // missing key yields default and false, and Remove is then a no-op.
                bool success = dictionary.ContainsKey(key);
                value = success ? dictionary[key] : default(TValue);
                dictionary.Remove(key);
                return success;
            }
        }
    }
}
