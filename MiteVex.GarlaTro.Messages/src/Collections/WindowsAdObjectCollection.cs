using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;
using MiteVex.LogSupport;

namespace MiteVex.GarlaTro.Messages.Collections
{
    /// <summary>
    /// A collection of WindowsAdObjects.
    /// </summary>
    [Serializable]
    public class WindowsAdObjectCollection : BaseCollection
    {
		#region Private Fields

		/// <summary>
		/// Stays null until Members is read or assigned. Code reading the field directly must allow
		/// for null.
		/// </summary>
		private StringCollection members = null;

		#endregion Private Fields

        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
		public WindowsAdObjectCollection() : base()
        {
			// Tags the contents so a BaseCollection can be told apart by its content type.
			this.CollectionType = RegistrationFilterTags.kWindowsAdObjectIndex;
        }

        /// <summary>
		/// Copy Constructor.
        /// </summary>
		/// <param name="original">collection to copy</param>
        public WindowsAdObjectCollection(WindowsAdObjectCollection original) 
            : base(original)
        {
			if (original.members != null)
			{
				// Copies into a new collection so edits to the copy do not reach the original.
				this.members = (StringCollection)MiteVex.Common.Util.StringUtil.CloneStringCollection(original.members);
			}
        }

        #endregion Constructors

        #region Schema class versioning

        /// <summary>
        /// Gets the latest class schema versioning revision number.
        /// </summary>
        public override int ClassSchemaRevision
        {
        	get { return 1; }
        }

        #endregion Schema Class Versioning
		
		#region Public Property Methods

		/// <summary>
		/// Sets or gets members.
		/// </summary>
		public StringCollection Members
		{
			get 
			{
				// Created lazily so callers of Members never see null.
				if (this.members == null)
				{
					this.members = new StringCollection();
				}
				return this.members; 
			}
			set 
			{
				// Only a new reference marks the object dirty. Adding to or removing from the
				// returned collection does not.
				if (this.members != value)
				{
					this.members = value;
					this.SetDirty();
				}
			}
		}

		#endregion Public Property Methods

        #region Configuration

		public override PelsaVel GetConfig()
		{
			PelsaVel msg = new PelsaVel();
			PelsaVelDict dico = msg.Data;
			// Reads the field, not the property, so the conversion receives null if Members was
			// never touched.
			dico[kMembersKey] = PelsaVelArray.FromStringCollection(this.members);
			return msg;
		}

		public override void SetConfig(PelsaVel rawConfig)
		{
			PelsaVelDict dico = rawConfig.Data;
			PelsaVelArray members = (PelsaVelArray)dico[kMembersKey];
			// Replaces the whole collection with the configured members and does not call
			// SetDirty.
			this.members = PelsaVelArray.ToStringCollection(members);
		}
		#endregion

		#region BaseCollection override methods

		public override int Count()
		{
			// Reads the field directly; a null field counts as empty.
			return members == null ? 0 : members.Count;
		}

		public override BaseCollection Clone()
		{
			// A shallow copy shares reference fields, so members is rebuilt below to give the
			// clone its own list of names.
			object obj = (object)this.MemberwiseClone();  // start with this for value members.

			// replace reference members with clones
			StringCollection newMembers = new StringCollection();
			if (this.members != null)
			foreach (string name in this.members)
				newMembers.Add(name);
			((WindowsAdObjectCollection)obj).members = newMembers;
			
			return (BaseCollection)obj;
		}

		#endregion BaseCollection override methods


        #region Deserializing constructors

		//========================================================================
		/// <summary>
		/// Deserializing constructor for class WindowsAdObjectCollection.
		/// </summary>
		/// <param name="info">Result of the previous call to getObjectData()</param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected WindowsAdObjectCollection(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The members key name is shared with GetObjectData and with the config dictionary.
			this.members = (StringCollection)info.GetValue(kMembersKey, typeof(StringCollection));
		}
		#endregion Deserializing constructors

		#region ISerializable Members
		//=====================================================================================
		// METHOD: GetObjectData()
		//=====================================================================================
		/// <summary>
		/// Serialize this object by adding values to the SerializationInfo instance. (Called
		/// by the serialization facility during serialization.)
		/// Specified by System.Runtime.Serialization.ISerializable.
		/// </summary>
		/// <param name="info">is a SerializationInfo structure to be filled with values that
		/// describe this object in a serialized form.</param>
		///
		/// <param name="context"> specifies the serialization's source and destination.
		/// </param>
		/// 
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);   // Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue(kMembersKey, this.members);
		}
		#endregion
    }
}
