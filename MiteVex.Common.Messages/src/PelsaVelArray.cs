/*
 * Converts between PelsaVelArray and ArrayList, StringCollection or List<int> in both directions.
 * Each converter builds a new list sized to the source and copies the elements in order, so adding
 * to or removing from one list does not show in the other, though reference elements are the same
 * objects in both; only the copy constructor clones each element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// PelsaVelArray is the list of a PelsaVel, with converters from and to typed lists. Each
	/// converter returns null for null.
	/// </summary>
	[Serializable()]
	public class PelsaVelArray : ArrayList {
		public PelsaVelArray() {
		}

		public PelsaVelArray(int capacity) : base(capacity) {
		}

		/// <summary>
		/// Copies the values deeply.
		/// </summary>
		public PelsaVelArray(PelsaVelArray original) : base(original == null ? 0 : original.Count) {
			// A null original gives an empty array rather than an exception.
			if (original != null) {
				foreach (object o in original) {
					this.Add(AllowedPelsaVelTypes.CloneObject(o));
				}
			}
		}

		public static PelsaVelArray FromArrayList(ArrayList source) {
			PelsaVelArray result = null;
			if (source != null) {
				result = new PelsaVelArray(source.Count);
				result.AddRange(source);
			}
			return result;
		}

		public static ArrayList ToArrayList(PelsaVelArray source) {
			return source == null ? null : new ArrayList(source);
		}

		public static PelsaVelArray FromStringCollection(StringCollection source) {
			PelsaVelArray result = null;
			if (source != null) {
				result = new PelsaVelArray(source.Count);
				foreach (string s in source) {
					result.Add(s);
				}
			}
			return result;
		}

		public static StringCollection ToStringCollection(PelsaVelArray source) {
			StringCollection result = null;
			if (source != null) {
				result = new StringCollection();
				foreach (object o in source) {
					// An element that is not a string throws InvalidCastException; a null element
					// stays null.
					result.Add((string)o);
				}
			}
			return result;
		}

		public static PelsaVelArray FromIntList(List<int> source) {
			PelsaVelArray result = null;
			if (source != null) {
				result = new PelsaVelArray(source.Count);
				foreach (int n in source) {
					result.Add(n);
				}
			}
			return result;
		}

		public static List<int> ToIntList(PelsaVelArray source) {
			List<int> result = null;
			if (source != null) {
				result = new List<int>(source.Count);
				foreach (object o in source) {
					// This unboxes, so a null element throws NullReferenceException and anything
					// but a boxed int, a long included, throws InvalidCastException.
					result.Add((int)o);
				}
			}
			return result;
		}
	}
}
