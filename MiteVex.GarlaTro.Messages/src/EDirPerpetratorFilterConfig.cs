/*
 * Holds a registration filter's include and exclude lists of Perpetrator objects and of integer
 * collection ids, and moves them through three paths: a copy constructor, a PelsaVelDict form used
 * by GetConfig and SetConfig, and .NET ISerializable streaming. The property getters hand out
 * empty lists, but the fields behind them can stay null, so GetConfig and GetObjectData may write
 * nulls. Assigning a different list instance, whether directly or through SetConfig, marks the
 * object dirty in the base class. The static InitAc fills AesCrypto key slots 1 and 2 from the
 * static byte tables, each only when that slot is not yet defined.
 */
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
		/// <summary>
		/// All four fields start null, and the streaming constructor can leave them null too, since
		/// it assigns fields directly and bypasses the lazy getters.
		/// </summary>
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
			// The copy reads the source's raw fields, not its properties, so copying never
			// triggers lazy list creation on the original.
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

		/// <summary>
		/// Follows the same lazy-create and dirty-on-new-instance rules as IncludeList.
		/// </summary>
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

        /// <summary>
        /// Assigning null to a non-null list counts as a new instance and marks the object dirty;
        /// the next get then replaces the null with a fresh empty list.
        /// </summary>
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

		/// <summary>
		/// Seven tables feed InitAc. kEdirectorySnmpOid is the first part of both temporary slot-0
		/// keys, paired with kEdirectoryLdapOid for slot 1 and with kEdirectoryZnwkOid for slot 2.
		/// The other four tables are decrypted under those temporary keys into the two parts of
		/// each real key.
		/// </summary>
		public static readonly byte[] kEdirectorySnmpOid = new byte[] {
			0x2c, 0x93, 0xbd, 0xbd, 0x8b, 0x94, 0xf7, 0xf8, 0xed, 0xc1, 0xb7, 0xb8, 0x63, 0x30, 0xb7, 0xdf,
			0xb8, 0x32, 0xdc, 0x78, 0xc2, 0x68, 0x1f, 0x7a, 0x75, 0xd5, 0x0d, 0x87, 0x23, 0xa3, 0xd6, 0xac
		};

		public static readonly byte[] kEdirectoryLdapOid = new byte[] {
			0x36, 0x05, 0x0d, 0x00, 0x8d, 0xf0, 0x3a, 0x0e, 0x77, 0xbf, 0x07, 0xd2, 0xa1, 0xa5, 0x10, 0x6e,
			0xb3, 0xf3, 0xf4, 0x18, 0xfb, 0x55, 0xa6, 0xce, 0x9a, 0xb7, 0x7e, 0xd6, 0xdb, 0x0e, 0x83, 0x3d
		};

		public static readonly byte[] kEdirectoryZnwkOid = new byte[] {
			0x61, 0x8f, 0x7e, 0x7f, 0xd2, 0x88, 0xa1, 0x40, 0x78, 0x6f, 0xdd, 0xe0, 0x3a, 0xc1, 0x70, 0x2d
		};
		
		public static readonly byte[] kEDirectoryMibOid = new byte[] {
			0x18, 0xee, 0x8d, 0x22, 0x50, 0xdb, 0x80, 0xe7, 0x1a, 0x9a, 0x8a, 0x02, 0x9f, 0xd8, 0xca, 0xcd,
			0x67, 0x4a, 0xf6, 0x09, 0x94, 0xf8, 0x8d, 0xa0, 0x73, 0x6f, 0xf1, 0xcb, 0x30, 0x31, 0xd7, 0xc7,
			0x8c, 0x34, 0xce, 0x96, 0xc5, 0xc2, 0x5e, 0x70, 0x95, 0x96, 0x73, 0xd6, 0x00, 0x8b, 0x2f, 0x3a,
			0x9b, 0x81, 0xac, 0xe9, 0xed, 0x0a, 0xf7, 0x36, 0x7e, 0x7d, 0xc8, 0xfe, 0x5a, 0x88, 0x9d, 0xcf
		};

		public static readonly byte[] kMiteVexSnmpOid = new byte[] {
			0x28, 0xb5, 0x87, 0x99, 0xb6, 0xcc, 0xa8, 0xb2, 0x67, 0x38, 0xc2, 0x34, 0x2d, 0x16, 0xe0, 0x8b,
			0x9d, 0xe7, 0x08, 0x8e, 0x35, 0x05, 0x18, 0x36, 0xc3, 0x10, 0x61, 0x5d, 0x35, 0xaa, 0x17, 0x82,
			0x4d, 0xb1, 0xe6, 0x23, 0x70, 0x03, 0x92, 0x39, 0xe2, 0x6a, 0x99, 0x5c, 0x87, 0x30, 0x5f, 0x62,
			0x2d, 0xe9, 0x02, 0xa4, 0x79, 0x2d, 0x2e, 0x4b, 0x9a, 0x16, 0x94, 0x80, 0x3c, 0x91, 0x5f, 0x35
		};
		
		public static readonly byte[] kEdirFilterCfgOid = new byte[] {
			0x12, 0x70, 0x92, 0xa4, 0x89, 0x46, 0x3e, 0xa5, 0x60, 0x96, 0xf2, 0x3f, 0xde, 0x66, 0xa7, 0xe8,
			0xfd, 0xbc, 0x6f, 0x6f, 0xde, 0x61, 0x72, 0xc1, 0xca, 0xdd, 0xf1, 0x6c, 0x24, 0x16, 0x1b, 0xbd,
			0xb5, 0x8d, 0xe4, 0xbe, 0x6a, 0x0b, 0x29, 0xe1, 0x86, 0x63, 0x6b, 0x07, 0x64, 0x3d, 0x69, 0x40
		};

		public static readonly byte[] kMiteVexMapiOid = new byte[] {
			0x2d, 0xda, 0x06, 0x00, 0xf0, 0x3f, 0x25, 0x09, 0x66, 0x5f, 0xd2, 0x8a, 0xcb, 0xc5, 0xa2, 0xa5,
			0x65, 0x08, 0x45, 0x38, 0x45, 0xda, 0xf9, 0xee, 0x90, 0x2a, 0xce, 0x03, 0x35, 0x7f, 0x87, 0x7f
		};
		
		/// <summary>
		/// Registers key slots 1 and 2 once each: a temporary key in slot 0 decrypts the two parts
		/// of each real key, and is removed before the real key is added.
		/// </summary>
		public static void InitAc() 
		{
            // Each slot is checked on its own, so a repeated call does nothing, and a call made
            // when only slot 1 exists still fills slot 2.
            if (!AesCrypto.IsKeyDefined(1))
            {
                AesCrypto.AddKey(0, kEdirectorySnmpOid, kEdirectoryLdapOid);

                // Both parts must be decrypted while the slot-0 key is still present, because
                // RemoveTemporaryKey comes next.
                byte[] filterKey = AesCrypto.Decrypt(0, kEDirectoryMibOid);
                byte[] towerKey = AesCrypto.Decrypt(0, kMiteVexSnmpOid);

                // Slot 0 is reused for the second key, so the temporary key must be removed
                // between the two blocks.
                AesCrypto.RemoveTemporaryKey();
                AesCrypto.AddKey(1, filterKey, towerKey);
            }

            if (!AesCrypto.IsKeyDefined(2))
            {
                // Slot 2 repeats the slot-1 steps, using kEdirectoryZnwkOid as the second part of
                // its temporary key and its own two encrypted tables.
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

			// These key names must match the ones SetConfig reads, or a round trip through
			// PelsaVelDict loses the lists.
			config["includeList"] = FilterHelper.getPerpetratorList(includeList);
			config["excludeList"] = FilterHelper.getPerpetratorList(excludeList);
			config["includeCollections"] = PelsaVelArray.FromIntList(includeCollections);
			config["excludeCollections"] = PelsaVelArray.FromIntList(excludeCollections);
			return config;
		}

		public override void SetConfig(PelsaVelDict config)
		{
			// Base state is restored first. Each list is then replaced wholesale rather than
			// merged, so entries in the current lists that are absent from the config are dropped.
			base.SetConfig(config);

			// Goes through the property setters, so a new instance from the message always marks
			// the object dirty.
			IncludeList = FilterHelper.setPerpetratorList(config, "includeList");
			ExcludeList = FilterHelper.setPerpetratorList(config, "excludeList");

			// Collection ids are read back under the same key names that GetConfig wrote with
			// PelsaVelArray.FromIntList.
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
			// All four members are read unconditionally, so a stream lacking any of them makes
			// GetValue throw a SerializationException. Nulls written by GetObjectData come back as
			// null fields.
			includeList = (List<Perpetrator>)info.GetValue("includeList", typeof(List<Perpetrator>));
			excludeList = (List<Perpetrator>)info.GetValue("excludeList", typeof(List<Perpetrator>));
			includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Writes the raw fields, so a list that was never touched is stored as null. The
			// member names must match the ones the streaming constructor reads.
			info.AddValue("includeList", includeList);
			info.AddValue("excludeList", excludeList);
			info.AddValue("includeCollections", includeCollections);
			info.AddValue("excludeCollections", excludeCollections);
		}
		#endregion

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// This explicit interface implementation forwards to the base PersistenceStatus, so reads
		/// and writes through IRegistrationFilterConfig and through the base class share one value.
		/// </summary>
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
