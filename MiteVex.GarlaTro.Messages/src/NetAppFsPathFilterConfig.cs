using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Summary description for NetAppPath.
	/// </summary>
	[Serializable]
	public class NetAppFsPathFilterConfig : FsPathFilterConfig, ISerializable
	{
		/// <summary>
		/// -1 is the value used when no registration id is given.
		/// </summary>
		private int registrationId = -1;
		public NetAppFsPathFilterConfig()
		{ }
		/// <summary>
		/// This constructor does not chain a base copy; only the registration id is set and other
		/// state keeps its defaults.
		/// </summary>
		public NetAppFsPathFilterConfig(int registrationId)
		{
			this.registrationId = registrationId;
		}

        public NetAppFsPathFilterConfig(NetAppFsPathFilterConfig original)
            : base(original)
        {
            this.registrationId = original.registrationId;
        }

		public int RegistrationId
		{
			get{ return this.registrationId;	}
			set
			{
				// As with the other filter properties, only a changed value marks the object
				// dirty.
				if (this.registrationId != value)
				{
					this.registrationId = value;
					SetDirty();
				}
			}
		}

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#region serialization

		/// <summary>
		/// Serialized data into a form that can be sent over the wire.
		/// </summary>
		/// <returns>PelsaVelDict</returns>
		public override PelsaVelDict GetConfig ()
		{	
			PelsaVelDict values = base.GetConfig();
			values["registrationId"] = this.registrationId;
			return values;
		}

		/// <summary>
		/// Retrieve the class data from a PelsaVelDict
		/// </summary>
		/// <param name="config">PelsaVelDict</param>
		public override void SetConfig (PelsaVelDict config)
		{
			base.SetConfig (config);
			// The field is written directly, so rebuilding from a dictionary does not mark the
			// object dirty; the key must be present and hold an int.
			this.registrationId = (int)config["registrationId"] ;
		}

		#endregion serialization

        #region Required
        /// <summary>
        /// Implemented by the derived class to return it attribut type
        /// </summary>
        /// <returns>int - attribute type </returns>
        public override int GetTypeIndex()
        {
            return RegistrationFilterTags.kNetAppFsPathIndex;
        }
        #endregion

		#region serialization
		//***************************************************************
		//For Serialization
		//***************************************************************
		/// <summary> 
		/// Constructor
		/// needed for ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		protected NetAppFsPathFilterConfig( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
			registrationId = info.GetInt32("registrationId");
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
		{
			// GetObjectData is implemented explicitly here, so the base implementation writes the
			// inherited fields before the registration id.
			base.GetObjectData (info, context);
			info.AddValue ("registrationId", registrationId);
		}
		#endregion

	}
}
