using System;
using System.Collections;
using System.Runtime.Serialization;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// PelsaVelDict is the dictionary of a PelsaVel: names to values of the allowed types. A
	/// missing name reads as null; the copy constructor copies the values deeply.
	/// </summary>
	[Serializable()]
	public class PelsaVelDict : Hashtable {
		public PelsaVelDict() {
		}

		public PelsaVelDict(PelsaVelDict original) : base(original == null ? 0 : original.Count) {
			if (original != null) {
				foreach (DictionaryEntry entry in original) {
					this[entry.Key] = AllowedPelsaVelTypes.CloneObject(entry.Value);
				}
			}
		}

		protected PelsaVelDict(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
