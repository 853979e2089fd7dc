using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Detailed information about a subordinate object (.e.g. class, rdn).
	/// </summary>
	[Serializable()]
	public class SubordinateInfo : MessageBase, ISerializable
	{
		private string className = string.Empty;
		private bool isContainer;
		private string firstRdn = string.Empty;
		private string fullDn = string.Empty;
		/// <summary>
		/// The tag is not copied by the cloning constructor and is never serialized, so it is local
		/// to this instance only.
		/// </summary>
		private object tag;

		/// <summary>
		/// Create an empty subordinate info.
		/// </summary>
		public SubordinateInfo()
		{

		}

		/// <summary>
		/// Create a new subordinate info.
		/// </summary>
		/// <param name="original"></param>
		public SubordinateInfo(SubordinateInfo original) : base(original)
		{
			// tag is left out, so a copy starts with a null tag.
			this.className = original.className;
			this.isContainer = original.isContainer;
			this.firstRdn = original.firstRdn;
			this.fullDn = original.fullDn;
		}

		/// <summary>
		/// Create a subordinate info with the specified class name, container status, and firstRdn.
		/// </summary>
		/// <param name="className"></param>
		/// <param name="isContainer"></param>
		/// <param name="firstRdn"></param>
		public SubordinateInfo(string className, bool isContainer, string firstRdn)
		{
			this.className = className;
			this.isContainer = isContainer;
			// fullDn keeps its empty-string default when this overload is used.
			this.firstRdn = firstRdn;
		}

		/// <summary>
		/// Create a subordinate info with the specified class name, container status, and firstRdn, and fullDn.
		/// </summary>
		/// <param name="className"></param>
		/// <param name="isContainer"></param>
		/// <param name="firstRdn"></param>
		/// <param name="fullDn"></param>
		public SubordinateInfo(string className, bool isContainer, string firstRdn, string fullDn)
		{
			this.className = className;
			this.isContainer = isContainer;
			this.firstRdn = firstRdn;
			this.fullDn = fullDn;
		}

		/// <summary>
		/// Get the schema revision for this message class.  This is used to manage
		/// changes to messages as the MiteVex.GarlaTro product evolves.  You must
		/// increment this amount with every change to a message and implement the
		/// IUpdater interface should you want to update persisted versions of these
		/// message to the current schema.
		/// </summary>
		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Get or set the class name of this subordinate object.
		/// </summary>
		public string ClassName
		{
			get
			{
				return className;
			}

			set
			{
				className = value;
			}
		}

		/// <summary>
		/// Get or set whether this object is a container.
		/// </summary>
		public bool IsContainer
		{
			get
			{
				return isContainer;
			}

			set
			{
				isContainer = value;
			}
		}

		/// <summary>
		/// Get or set the first rdn, the rdn immediately subordinate to the base
		/// entry in this subordinate list.
		/// </summary>
		public string FirstRdn
		{
			get
			{
				return firstRdn;
			}

			set
			{
				firstRdn = value;
			}
		}

		/// <summary>
		/// Get or set the fully qualified dn of this object.  Some operations require
		/// a full DN.
		/// </summary>
		public string FullDn
		{
			get
			{
				return fullDn;
			}

			set
			{
				fullDn = value;
			}
		}

		/// <summary>
		/// Get or set the arbitrary tag of this object.
		/// </summary>
		public object Tag
		{
			get
			{
				return tag;
			}

			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Create a new subordinate info based upon the serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected SubordinateInfo(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.className = info.GetString("className");
			this.isContainer = info.GetBoolean("isContainer");
			this.firstRdn = info.GetString("firstRdn");
			// The four keys read here must match those written in GetObjectData; Tag is not part
			// of the data.
			this.fullDn = info.GetString("fullDn");
		}

		/// <summary>
		/// Write the contents of this object to serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// First serialize the base class members
			base.GetObjectData(info, context);

			info.AddValue("className", className);
			info.AddValue("isContainer", isContainer);
			info.AddValue("firstRdn", firstRdn);
			info.AddValue("fullDn", fullDn);
		}
	}
}
