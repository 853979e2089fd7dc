using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// A collection of subordinate objects.
	/// </summary>
	[Serializable()]
	public class Subordinates : MessageBase, ISerializable
	{
		private Hashtable children;
		protected string baseEntry;

		/// <summary>
		/// Create an empty message.
		/// </summary>
		public Subordinates()
		{
		}

		///<inheritdoc/>
		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Get or set the message's children.
		/// </summary>
		public Hashtable Children
		{
			get
			{
				if(children == null)
				{
					// The table is created lazily, so the Children getter never returns null.
					// GetObjectData writes the field directly, so null is stored if Children was
					// never read.
					children = new Hashtable();
				}
				return children;
			}

			set
			{
				children = value;
			}
		}

		/// <summary>
		/// Get or set the base entry.
		/// </summary>
		public string BaseEntry
		{
			get
			{
				return baseEntry;
			}

			set
			{
				baseEntry = value;
			}
		}

		/// <summary>
		/// Creates a new Subordinates messasge based on the serialized data specified.
		/// </summary>
		/// <param name="info">The SerializationInfo containing the serialized data.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface which
		/// allows this type to be deserialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter = true)]
		protected Subordinates(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			// Deserialization can leave children null if null was stored; the Children getter
			// replaces it with an empty table on first access.
			this.children = (Hashtable)info.GetValue("children", typeof(Hashtable));
			this.baseEntry = info.GetString("baseEntry");
		}

		/// <summary>
		/// Writes the content of this object to the SerializationInfo object provided so
		/// that it may be serialized as an ordered set of key-value pairs.
		/// </summary>
		/// <param name="info">The place to add the serialized data to.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface
		/// which allows this type to be serialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// First serialize the base class members
			base.GetObjectData(info, context);

			// Serialize this types data
			info.AddValue("children", this.children);
			info.AddValue("baseEntry", this.baseEntry);
		}
	}
}
