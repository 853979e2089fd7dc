using System;
using System.Runtime.Serialization;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// MessageBase is the root of every serializable message. Each message class states the
	/// revision of its serialized form, which is stored with it under "_csv".
	/// </summary>
	[Serializable()]
	public abstract class MessageBase : ISerializable {
		protected MessageBase() {
		}

		protected MessageBase(MessageBase original) {
		}

		protected MessageBase(SerializationInfo info, StreamingContext context) {
		}

		/// <summary>
		/// ClassSchemaRevision gets the revision of the class's serialized form.
		/// </summary>
		public abstract int ClassSchemaRevision { get; }

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("_csv", this.ClassSchemaRevision);
		}
	}
}
