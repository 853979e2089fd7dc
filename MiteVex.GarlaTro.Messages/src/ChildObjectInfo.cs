/*
 * Holds a serializable message describing one child object: its name, whether it is a folder, and
 * a class name. Instances are built by the constructors or the copy constructor, then sent as the
 * three fields keyed "objectName", "isFolder" and "className" alongside the base message state.
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Security.Permissions;
	using System.Runtime.Serialization;

	using MiteVex.Common.Util;
	using MiteVex.Common.Messages;

	[Serializable]
	public class ChildObjectInfo : MessageBase, ISerializable
	{
		#region private members
		private		bool	isFolder;
		/// <summary>
		/// Both strings start empty rather than null, so the parameterless and two-argument
		/// constructors leave className as String.Empty.
		/// </summary>
		private		string	objectName    = String.Empty;
		private		string	className     = String.Empty;
		#endregion


		#region constructors

		public ChildObjectInfo()
		{
		}


		/// <summary>
		/// Copies the three fields straight from the original's private members; base(original)
		/// handles the inherited message state.
		/// </summary>
		public ChildObjectInfo( ChildObjectInfo original ) : base( original )
		{
			objectName = original.objectName;
			isFolder = original.isFolder;
			className = original.className;
		}


		public ChildObjectInfo( string objectName, bool isFolder )
		{
			this.objectName = objectName;
			this.isFolder = isFolder;
		}


		public ChildObjectInfo( string objectName, bool isFolder, string className )
		{
			this.objectName = objectName;
			this.isFolder = isFolder;
			this.className = className;
		}

		#endregion


		#region public properties

		public override int ClassSchemaRevision
		{
			get
			{
				return -1;
			}
		}
		
		public string ObjectName
		{
			get{ return objectName; }
			set{ objectName = value; }
		}
		
		
		public bool IsFolder
		{
			get{ return isFolder; }
			set{ isFolder = value; }
		}	
		
		
		public string ClassName
		{
			get{ return className; }
			set{ className = value; }
		}
		#endregion public properties

		#region ISerializable implementation

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected ChildObjectInfo(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			// Each key read here must match a key written in GetObjectData exactly; GetString or
			// GetBoolean throws SerializationException if a key is absent from the stream.
			objectName = info.GetString("objectName");
			isFolder = info.GetBoolean("isFolder");
			className = info.GetString("className");
		}


		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base data is written first into the same SerializationInfo, so these three keys
			// sit beside the base message's keys and must not clash with them.
			base.GetObjectData (info, context);
			info.AddValue("objectName", objectName);
			info.AddValue("isFolder", isFolder);
			info.AddValue("className", className);
		}
		#endregion ISerializable implementation
	}
}
