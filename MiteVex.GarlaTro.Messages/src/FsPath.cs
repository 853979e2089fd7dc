using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// FsPath represents a domain, computer and file system (local or UNC) path.
	/// </summary>
	/// <remarks>
	/// File system paths are represented by a domain, computer and file system (local or UNC) path.
	/// Example:
	///		DOMAIN\COMPUTER C:\Folder
	///		DOMAIN\COMPUTER \\OTHERREMOTESERVER\C$\Folder
	/// </remarks>
	[Serializable]
	public class FsPath : MessageBase, ISerializable
	{
		#region Member Variables:
		private String				domain;
		private String				computer;
		private String				path;
		private bool				isDirectory;
		/// <summary>
		/// Only meaningful when the path is a directory; nothing here enforces that.
		/// </summary>
		private bool				includeSubdirectory;
		#endregion

		#region Constructors:
		/// <summary>
		/// Default constructor
		/// </summary>
		public FsPath()
		{
		}//End of constructor

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public FsPath(FsPath original) : base (original)
		{
			// All fields are strings or booleans, so a field-by-field copy leaves the copy
			// independent of the original.
			this.domain = original.domain;
			this.computer = original.computer;
			this.path = original.path;
			this.isDirectory = original.isDirectory;
			this.includeSubdirectory = original.includeSubdirectory;
		}//End of constructor
		#endregion

		#region Properties:
		/// <summary>
		/// The class schema revision.
		/// </summary>
		public override int ClassSchemaRevision
		{
			// Raise this when serialized fields are added or removed, so readers can tell the
			// schema apart.
			get { return 1; }
		}
		/// <summary>
		/// The folder domain.
		/// </summary>
		public String Domain
		{
			get { return this.domain; }
			set { this.domain = value; }
		}
		/// <summary>
		/// The folder computer.
		/// </summary>
		public String Computer
		{
			get { return this.computer; }
			set { this.computer = value; }
		}//End of Set
		/// <summary>
		/// The folder remote (UNC) or local path (e.g. C:).
		/// </summary>
		public String Path
		{
			get { return this.path; }
			set { this.path = value; }
		}//End of Set
		/// <summary>
		/// True if this represents a directory.  False if it represents a file.
		/// </summary>
		public bool IsDirectory
		{
			get { return this.isDirectory; }
			set { this.isDirectory = value; }
		}//End of Set
		/// <summary>
		/// True if Subdirectories should be included.
		/// </summary>
		public bool IncludeSubdirectory
		{
			get { return this.includeSubdirectory; }
			set { this.includeSubdirectory = value; }
		}//End of Set

		/// <summary>
		/// Shows the path with only the computer, e.g. path "C:\Folder" and computer "PC1" give
		/// "C:\Folder (PC1)"; the domain is left out.
		/// </summary>
		public string DisplayNameComputer
		{
			get { return String.Format("{0} ({1})", this.path, this.computer); }
		}

		public string DisplayName
		{
			// Adds the domain before the computer, e.g. "C:\Folder (DOMAIN\PC1)". A null field is
			// concatenated as an empty string, so the result is never null.
			get { return this.path + " (" + this.domain + @"\" + this.computer + ")"; }
		}
		#endregion

		#region Serialization Constructors:
		/// <summary>
		/// Constructor for serialization
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter = true)]
		protected FsPath(SerializationInfo info, StreamingContext context): base(info, context)
		{
			// Each key read here must match a key written in GetObjectData; renaming either side
			// breaks deserialization of data already in transit or stored.
			this.domain = (String)info.GetString("domain");
			this.computer = (String)info.GetString("computer");
			this.path = (String)info.GetString("path");
			this.isDirectory = info.GetBoolean("isDirectory");
			this.includeSubdirectory = info.GetBoolean("includeSubdirectory");
		}//End of constructor


		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base class data is written first so the base serialization constructor can
			// restore its own fields before this class reads its own.
			base.GetObjectData(info, context);
			/* Serialize the members */
			info.AddValue("domain", this.domain);
			info.AddValue("computer", this.computer);
			info.AddValue("path", this.path);
			info.AddValue("isDirectory", this.isDirectory);
			info.AddValue("includeSubdirectory", this.includeSubdirectory);
		}//End of method
		#endregion
	}//End of class
}//End of namespace
