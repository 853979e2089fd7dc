/*
 * Holds a registration filter that selects by Linux group and user lists plus an include flag, and
 * moves that state along three paths: the copy constructor, the PelsaVelDict pair
 * GetConfig/SetConfig, and the ISerializable pair GetObjectData and the protected constructor. The
 * dictionary keys ("include", "group", "user") differ from the serialization names ("include",
 * "groupList", "userList"), so the two formats cannot be swapped for each other.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using System.Collections;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.GarlaTro.Messages.Enumerations;


namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Filter for Linux command line, requires filtering for username and group.
	/// </summary>
	[Serializable]
	public class LinuxPerpetratorFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		#region Private Fields

		/// <summary>
		/// Both lists may stay null until a getter creates them, and serialization stores a null as
		/// it is.
		/// </summary>
		private ArrayList groupList;
		private ArrayList userList;
        /// <summary>
        /// New instances start with Include set to true.
        /// </summary>
        private bool include = true;

		#endregion Private Fields

		#region Constructors

		public LinuxPerpetratorFilterConfig() : base()
		{
		}

        public LinuxPerpetratorFilterConfig(LinuxPerpetratorFilterConfig original)
            : base(original)
        {
			this.include = original.include;

			if (original.groupList != null)
			{
				// ArrayList.Clone is shallow: the copy gets its own list, but the elements are the
				// same objects held by the original.
				this.groupList = (ArrayList)original.groupList.Clone();
			}
			if (original.userList != null)
			{
				this.userList = (ArrayList)original.userList.Clone();
			}
		}

		#endregion Constructors

		#region schema version management

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#endregion Schema Version

		#region public properties

		public bool Include
		{
			get { return include; }
			set
			{
				if(this.include != value)
				{
					this.include = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// The first read creates an empty list, so callers such as GetConfig never receive null.
		/// </summary>
		public ArrayList GroupList
		{
			get 
			{
				if (this.groupList == null)
				{
					this.groupList = new ArrayList();
				}
                return this.groupList; 
			}
			set 
			{
				// Only a different list reference marks the object dirty; adding or removing items
				// through the getter does not call SetDirty.
				if (this.groupList != value)
				{
					this.groupList = value;
					this.SetDirty();
				}
			}
		}

		public ArrayList UserList
		{
			get 
			{
				if (this.userList == null)
				{
					this.userList = new ArrayList();
				}
                return this.userList; 
			}
			set 
			{
				if (this.userList != value)
				{
					this.userList = value;
					this.SetDirty();
				}
			}
		}
		#endregion public properties

		#region Configuration

		public override PelsaVelDict GetConfig()
		{
			// The base class fills the dictionary first, then this class adds its three keys to
			// the same instance.
			PelsaVelDict dictionary = base.GetConfig();
			dictionary["include"] = this.Include;
			dictionary["group"] = PelsaVelArray.FromArrayList(this.GroupList);
			dictionary["user"] = PelsaVelArray.FromArrayList(this.UserList);

			return dictionary;
		}

		public override void SetConfig(PelsaVelDict config)
		{
            base.SetConfig(config);

			// Assigns through the property, so SetDirty runs only when the stored flag actually
			// changes.
			this.Include = (bool)config["include"];

			PelsaVelArray groupArray = (PelsaVelArray)config["group"];
			// A null "group" entry leaves the current group list as it was rather than clearing
			// it; "user" below works the same way.
			if (groupArray != null)
			{
				this.GroupList = PelsaVelArray.ToArrayList(groupArray);
			}

			PelsaVelArray userArray = (PelsaVelArray)config["user"];
			if (userArray != null)
			{
				this.UserList = PelsaVelArray.ToArrayList(userArray);
			}
		}

		#endregion Configuration

		#region helper methods

        public override int GetTypeIndex()
        {
            return RegistrationFilterTags.kLinuxPerpetratorIndex;
        }

		#endregion Helper methods

		#region Deserializing constructors

		/// <summary>
		/// Reads the names GetObjectData wrote; a list that was null when serialized comes back
		/// null.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected LinuxPerpetratorFilterConfig(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			include = info.GetBoolean("include");
			groupList = (ArrayList)info.GetValue("groupList", typeof(ArrayList));
			userList = (ArrayList)info.GetValue("userList", typeof(ArrayList));
		}

		#endregion Deserializing constructors

		#region ISerializable Methods

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);				// Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue("include", this.include);
			info.AddValue("groupList", this.groupList);
			info.AddValue("userList", this.userList);
		}

		#endregion ISerializable Members

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Explicit interface member that forwards to the inherited PersistenceStatus, so interface
		/// callers read and write the same value.
		/// </summary>
		MiteVex.Common.Messages.Enumerations.PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get { return PersistenceStatus; }
			set { PersistenceStatus = value; }
		}

		#endregion
	}
}
