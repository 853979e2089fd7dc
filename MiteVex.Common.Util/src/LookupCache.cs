namespace MiteVex.Common.Util
{
using System;
using System.Collections.Generic;

/// <summary>
/// A fixed-size cache that evicts the least recently used entry. Every insert or successful lookup
/// stamps the entry with the next serial number, and the lowest serial is evicted first.
/// </summary>
public class LookupCache<TKey,TValue>
	{
		#region class ObjectInfo --------------------------------------------------
		class ObjectInfo
		{
			public ObjectInfo (TValue resultIn, UInt64 snIn)
			{
				result = resultIn;
				serialNumber = snIn;
			}

			public TValue Result
			{
				set { result = value; }
				get { return result; }
			}

			public UInt64 SerialNumber
			{
				set { serialNumber = value; }
				get { return serialNumber; }
			}

			TValue result;
			UInt64 serialNumber;
		}
		#endregion class ObjectInfo --------------------------------

		#region constructors ------------------------------------------------------
		private LookupCache()
		{
		}

		public LookupCache ( int maxEntriesInCache )
		{
			cacheLimit = maxEntriesInCache;
			// A negative limit makes the Dictionary constructor throw.
			translationDict = new Dictionary<TKey, ObjectInfo>(cacheLimit);
		}
		#endregion constructors ---------------------------------

		#region external methods --------------------------------------------------

		/// <summary>
		/// Attempt to insert into the cache the specified key value pair.
		/// </summary>
		/// <param name="key">The lookup key to define in the cache.</param>
		/// <param name="value">The value object to associate with the key field in the cache.</param>
		/// <returns>Indication of whether the operation succeeded (i.e. the item did not already exist in the cache).</returns>
		public bool Insert ( TKey key, TValue value )
			{
			bool success = false;
			if (key == null)
				{
				throw new System.ArgumentNullException ("key");
				}
			if (value == null)
				{
				throw new System.ArgumentNullException ("value");
				}

			lock (instanceLock)
			{
			bool result = translationDict.ContainsKey(key);
			ObjectInfo nextOI;
			if (result)
				{
				// An existing key gets the new value and becomes most recent, yet the method still
				// returns false.
				ObjectInfo oi = translationDict[key];
				if (oi != null)
					{
					oi.Result = value;
					oi.SerialNumber = serialNumber++;
					}
				success = false;
				}
			else
				{
				nextOI = new ObjectInfo (value, serialNumber++);
				// The oldest entry is removed before adding, so a full cache stays at cacheLimit
				// entries.
				if ((translationDict.Count + 1) > cacheLimit)
					{
					// The scan starts from the new entry, whose serial is the highest. Any stored
					// entry therefore beats it, and the scan ends on the stored entry with the
					// lowest serial.
					ObjectInfo oldestOI = nextOI;
					TKey keyForOldestOI = default(TKey);
					foreach (KeyValuePair<TKey, ObjectInfo> pair in translationDict)
						{
						ObjectInfo curOI = pair.Value;
						if (curOI.SerialNumber < oldestOI.SerialNumber)
							{
							oldestOI = curOI;
							keyForOldestOI = pair.Key;
							}
						}
					if (keyForOldestOI != null)
						{
						translationDict.Remove (keyForOldestOI);
						}
					}
				translationDict[key] = nextOI;
				success = true;
				}
			}

			return success;
			}

		/// <summary>
		/// Attempt to get from the cache the specified key value pair.
		/// </summary>
		/// <param name="key">The lookup key to find in the cache.</param>
		/// <param name="value">Reference to the value object associated with the key field in the cache.</param>
		/// <returns>Indication of whether the operation succeeded (i.e. the key was found in the cache).</returns>
		public bool LookUp ( TKey key,  out TValue value, out int errorCode )
		{
			bool success = false;
			// errorCode is -1 on a miss and 0 on a hit.
			errorCode = (int) -1;
			value = default(TValue);

			if (key == null)
				{
				throw new System.ArgumentNullException ("key");
				}

			lock (instanceLock)
			{
			if (translationDict.ContainsKey(key))
				{
				ObjectInfo oi = translationDict[key];
				value = oi.Result;
				errorCode = (int) 0;
				// A hit counts as a use and protects the entry from the next eviction.
				oi.SerialNumber = serialNumber++;
				success = true;
				}
			else
				{
				success = false;
				}
			}

			return success;
		}

		/// <summary>
		/// Clear out the look-up cache by removing all stored entries.
		/// </summary>	
		public void Flush ()
			{
			lock (instanceLock)
				{
				translationDict.Clear();
				// Numbering can restart because no entries remain to compare against.
				serialNumber = (UInt64) 0;
				}
			}

		#endregion external methods -----------------------------

		#region internal data members ---------------------------------------------

		private object instanceLock = new Object();
		
		// this approach (no sort tree) does not provide the ordering imposed by a tree...
		// the constant insert/delete operations seem to be more efficient without a 'sort tree' 
		// the users of this class can still 'order' the data as desired..

		private Dictionary<TKey, ObjectInfo> translationDict;
		private int cacheLimit;
		private UInt64 serialNumber = 1;

		#endregion internal data members ------------------------------------------

	}
}
