using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using MiteVex.Common.Util;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Directory user filter holding include and exclude perpetrator lists and collection id lists.
	/// </summary>
	[Serializable()]
	public class EDirPerpetratorFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
	{
		private List<Perpetrator> includeList;
		private List<Perpetrator> excludeList;

		private List<int> includeCollections;
		private List<int> excludeCollections;

		#region Constructors

		/// <summary>
		/// Fields stay null until a property getter or SetConfig fills them.
		/// </summary>
		public EDirPerpetratorFilterConfig()
		{
		}

		public EDirPerpetratorFilterConfig(EDirPerpetratorFilterConfig original) : base(original)
		{
			includeList = FilterHelper.clonePerpetratorList(original.includeList);
			excludeList = FilterHelper.clonePerpetratorList(original.excludeList);
            
			includeCollections = ListOfInt.Clone(original.includeCollections);
			excludeCollections = ListOfInt.Clone(original.excludeCollections);
		}

		#endregion

		#region Properties

		public override int ClassSchemaRevision
		{
			get
			{
				return 2;
			}
		}

		#region IncludeList

		public List<Perpetrator> IncludeList
		{
			get
			{
				// The getter lazily creates an empty list, so callers never receive null.
				if (includeList == null)
				{
					includeList = new List<Perpetrator>();
				}
				return includeList;
			}
			set
			{
				// Only assigning a different instance marks the object dirty; changing the current
				// list in place does not.
				if (!ReferenceEquals(includeList, value))
				{
					includeList = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region ExcludeList

		public List<Perpetrator> ExcludeList
		{
			get
			{
				if (excludeList == null)
				{
					excludeList = new List<Perpetrator>();
				}
				return excludeList;
			}
			set
			{
				if (!ReferenceEquals(excludeList, value))
				{
					excludeList = value;
					SetDirty();
				}
			}
		}

		#endregion

        #region IncludeCollections

        public List<int> IncludeCollections
        {
            get
            {
                if (includeCollections == null)
                {
                    includeCollections = new List<int>();
                }
                return includeCollections;
            }
            set
            {
                if (!ReferenceEquals(includeCollections, value))
                {
                    includeCollections = value;
                    SetDirty();
                }
            }
        }

        #endregion

        #region ExcludeCollections

        public List<int> ExcludeCollections
        {
            get
            {
                if (excludeCollections == null)
                {
                    excludeCollections = new List<int>();
                }
                return excludeCollections;
            }
            set
            {
                if (!ReferenceEquals(excludeCollections, value))
                {
                    excludeCollections = value;
                    SetDirty();
                }
            }
        }

        #endregion

		#endregion

        #region Encryption support

		public static readonly byte[] kEdirectorySnmpOid = new byte[32];

		public static readonly byte[] kEdirectoryLdapOid = new byte[32];

		public static readonly byte[] kEdirectoryZnwkOid = new byte[16];
		
		public static readonly byte[] kEDirectoryMibOid = new byte[64];

		public static readonly byte[] kMiteVexSnmpOid = new byte[64];
		
		public static readonly byte[] kEdirFilterCfgOid = new byte[48];

		public static readonly byte[] kMiteVexMapiOid = new byte[32];
		
		/// <summary>
		/// Registers key slots 1 and 2 once each: a temporary key in slot 0 decrypts the two parts
		/// of each real key, and is removed before the real key is added.
		/// </summary>
		public static void InitAc() 
		{
            if (!AesCrypto.IsKeyDefined(1))
            {
                AesCrypto.AddKey(0, kEdirectorySnmpOid, kEdirectoryLdapOid);

                byte[] filterKey = AesCrypto.Decrypt(0, kEDirectoryMibOid);
                byte[] towerKey = AesCrypto.Decrypt(0, kMiteVexSnmpOid);

                // Slot 0 is reused for the second key, so the temporary key must be removed
                // between the two blocks.
                AesCrypto.RemoveTemporaryKey();
                AesCrypto.AddKey(1, filterKey, towerKey);
            }

            if (!AesCrypto.IsKeyDefined(2))
            {
                AesCrypto.AddKey(0, kEdirectorySnmpOid, kEdirectoryZnwkOid);

                byte[] filterKey = AesCrypto.Decrypt(0, kEdirFilterCfgOid);
                byte[] towerKey = AesCrypto.Decrypt(0, kMiteVexMapiOid);

                AesCrypto.RemoveTemporaryKey();
                AesCrypto.AddKey(2, filterKey, towerKey);
            }
		}

        #endregion
		
        #region Serialization Support

		/// <summary>
		/// Writes the raw fields, which may be null if no getter or setter has run yet.
		/// </summary>
		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();

			config["includeList"] = FilterHelper.getPerpetratorList(includeList);
			config["excludeList"] = FilterHelper.getPerpetratorList(excludeList);
			config["includeCollections"] = PelsaVelArray.FromIntList(includeCollections);
			config["excludeCollections"] = PelsaVelArray.FromIntList(excludeCollections);
			return config;
		}

		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig(config);

			// Goes through the property setters, so a new instance from the message always marks
			// the object dirty.
			IncludeList = FilterHelper.setPerpetratorList(config, "includeList");
			ExcludeList = FilterHelper.setPerpetratorList(config, "excludeList");

			IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
			ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
		}

		/// <summary>
		/// Type index that identifies this class.
		/// </summary>
		public override int GetTypeIndex()
		{
			return 11;
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected EDirPerpetratorFilterConfig(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			includeList = (List<Perpetrator>)info.GetValue("includeList", typeof(List<Perpetrator>));
			excludeList = (List<Perpetrator>)info.GetValue("excludeList", typeof(List<Perpetrator>));
			includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("includeList", includeList);
			info.AddValue("excludeList", excludeList);
			info.AddValue("includeCollections", includeCollections);
			info.AddValue("excludeCollections", excludeCollections);
		}
		#endregion

		#region IRegistrationFilterConfig Members

		PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get
			{
				return base.PersistenceStatus;
			}
			set
			{
				base.PersistenceStatus = value;
			}
		}

		#endregion

	}
}
