/*
 * Wraps a Hashtable of children and a path string in a serializable message. The Children getter
 * creates an empty table on first read. Serialization writes the raw field, so an instance whose
 * Children was never read sends null under "children".
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	using System.Security.Permissions;

	using log4net;

	using MiteVex.Common.Messages;

	[Serializable]
	public class ChildObjects : MessageBase, ISerializable
	{
		#region constructors
		public ChildObjects( )
		{
			
		}
		#endregion

		#region Property declarations
		public override int ClassSchemaRevision
		{
			get
			{
				return -1;
			}
		}


		private Hashtable children;

		public Hashtable Children
		{
			get
			{
				// A null field, whether never set or set to null through the setter, is replaced
				// by a new empty Hashtable on the next read.
				if( children == null )
				{
					children = new Hashtable();
				} 
				return children;
			}
			set
			{
				children = value;
			}
		}


		protected string path;

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}
		#endregion Property declarations

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected ChildObjects(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			children = (Hashtable)info.GetValue("children", typeof(Hashtable));
			path = info.GetString("path");
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			// Writes the field, not the property, so no empty table is created here.
			info.AddValue("children", children);
			info.AddValue("path", path);
		}
	}
}
