/*
 * Describes one file-system path and whether its subtree is included, convertible to and from a
 * PelsaVelDict keyed "path" and "subtree" and serialized under "path" and "includeSubtree".
 * Passing the dictionary from GetConfig to the dictionary constructor rebuilds the same pair of
 * values.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Summary description for WindowFsPathEntry.
	/// </summary>
	[Serializable]
	public class WindowsFsPathEntry : MessageBase
	{
		
		#region Private Fields

		private string			path = string.Empty;
		private bool			includeSubtree;

		#endregion // Private Fields
	
		#region Construction

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public WindowsFsPathEntry()
        {
        }

        /// <summary>
		/// Copy constructor.
        /// </summary>
        /// <param name="original">The entry to copy.</param>
        public WindowsFsPathEntry(WindowsFsPathEntry original)
            : base(original)
        {
            this.path = original.path;
            this.includeSubtree = original.includeSubtree;
        }

		/// <summary>
		/// Stores the arguments as given, so path can end up null here even though the field
		/// otherwise starts as the empty string.
		/// </summary>
		public WindowsFsPathEntry(string path, bool includeSubtree)
		{
			this.path = path;
			this.includeSubtree = includeSubtree;
		}

		/// <summary>
		/// Reverses GetConfig: both entries are read and cast, and the cast throws if an entry
		/// holds a value of another type.
		/// </summary>
		public WindowsFsPathEntry(PelsaVelDict nvmd)
		{
			this.path = (string)nvmd["path"];
			this.includeSubtree = (bool)nvmd["subtree"];
		}

		#region Public Property Methods

        /// <summary>
		/// Gets the latest class schema versioning revision number.
        /// </summary>
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		/// <summary>
		/// These setters store the value directly and never call SetDirty.
		/// </summary>
		public string Path
		{
			get { return path; }
			set { path = value;}
		}

		public bool IncludeSubtree
		{
			get { return includeSubtree; }
			set { includeSubtree = value; }
		}

		#endregion Public Property Methods

		#endregion construction

		#region Configuration API

		public PelsaVelDict GetConfig()
		{
			PelsaVelDict nvmd = new PelsaVelDict();
			nvmd["path"] = this.Path;
			nvmd["subtree"] = this.IncludeSubtree;
			return nvmd;
		}

		#endregion Configuration API

		#region Deserializing constructors

		/// <summary>
		/// Deserializing constructor for class WindowsFsPathEntry.
		/// </summary>
		/// <param name="info">Result of the previous call to getObjectData()</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected WindowsFsPathEntry(SerializationInfo info, StreamingContext context): base(info, context)
		{
			// Reads the same two names that GetObjectData writes below.
			this.path = info.GetString("path");
			this.includeSubtree = info.GetBoolean("includeSubtree");
		}

        #endregion Deserializing constructors

        #region ISerializable Members

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);   // Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue("path", this.path);
			info.AddValue("includeSubtree", this.includeSubtree);
		}
		#endregion ISerializable Members
	}
}
