using System;
using System.Runtime.Serialization;

using MiteVex.Common.Exceptions;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// PersistentBase is a message that is stored in a database: it carries its persistence
	/// status and whether it was changed since it was loaded or saved.
	/// </summary>
	[Serializable()]
	public abstract class PersistentBase : MessageBase, ISerializable {
		private PersistenceStatus persistenceStatus = PersistenceStatus.kNew;
		private bool modified;

		protected PersistentBase() {
		}

		protected PersistentBase(PersistenceStatus status) {
			this.persistenceStatus = status;
		}

		protected PersistentBase(PersistentBase original) : base(original) {
			this.persistenceStatus = original.persistenceStatus;
			this.modified = original.modified;
		}

		protected PersistentBase(SerializationInfo info, StreamingContext context) : base(info, context) {
			this.persistenceStatus = (PersistenceStatus)info.GetInt32("persistenceStatus");
			this.modified = info.GetBoolean("modified");
		}

		/// <summary>
		/// Setting kUnmodified (the object was just loaded or saved) clears the modified flag.
		/// </summary>
		public PersistenceStatus PersistenceStatus {
			get { return this.persistenceStatus; }
			set {
				this.persistenceStatus = value;
				if (value == PersistenceStatus.kUnmodified) {
					this.modified = false;
				}
			}
		}

		/// <summary>
		/// IsModified tells whether a property changed since the object was loaded or saved.
		/// </summary>
		public virtual bool IsModified {
			get { return this.modified; }
		}

		/// <summary>
		/// Marks the object changed; an unmodified stored object becomes kModified.
		/// </summary>
		protected void SetDirty() {
			this.modified = true;
			if (this.persistenceStatus == PersistenceStatus.kUnmodified) {
				this.persistenceStatus = PersistenceStatus.kModified;
			}
		}

		/// <summary>
		/// Subclasses register their errors here, creating the exception on the first one.
		/// </summary>
		protected virtual void innerValidate(ref NvValidationException validationException) {
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("persistenceStatus", (int)this.persistenceStatus);
			info.AddValue("modified", this.modified);
		}
	}
}
