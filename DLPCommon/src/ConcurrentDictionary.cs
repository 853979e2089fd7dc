/*
 * Wraps a plain Dictionary so that every operation takes the same private lock, which lets several
 * threads share one instance. Each call is atomic by itself. A sequence of calls is not:
 * ContainsKey followed by the indexer can see another thread's change in between. TryGetValue and
 * TryTakeValue exist to do such pairs under one lock hold.
 */
using System.Collections.Generic;

namespace DLPCommon
{
    public class ConcurrentDictionary<TKey, TValue>
    {
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        private object dictionaryLock = new object();
        public void Add(TKey key, TValue value)
        {
            lock (dictionaryLock)
            {
                // A duplicate key throws ArgumentException inside the lock, and the lock is
                // released as the exception leaves.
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
            get
            {
                lock (dictionaryLock)
                {
                    // A missing key throws KeyNotFoundException, while the setter adds the key or
                    // overwrites it.
                    return dictionary[key];
                }
            }
            set
            {
                lock (dictionaryLock)
                {
                    dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// The lookup and the read happen under one lock hold, so no other thread can remove the
        /// key between them. A missing key yields false and default(TValue).
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            bool keyExist;
            lock (dictionaryLock)
            {
                keyExist = dictionary.ContainsKey(key);
                value = keyExist ? dictionary[key] : default(TValue);
            }
            return keyExist;
        }

        /// <summary>
        /// The read and the removal happen in one lock hold, so when two threads take the same key,
        /// only the first sees true. The second gets false and default(TValue). Remove on a missing
        /// key does nothing.
        /// </summary>
        public bool TryTakeValue(TKey key, out TValue value)
        {
            bool keyExist;
            lock (dictionaryLock)
            {
                keyExist = dictionary.ContainsKey(key);           
                value = keyExist ? dictionary[key] : default(TValue);
                dictionary.Remove(key);
            }
            return keyExist;
        }    
    }
}
