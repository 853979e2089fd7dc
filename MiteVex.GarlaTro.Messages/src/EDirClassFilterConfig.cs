/*
 * Registration filter that holds include and exclude lists of strings plus include and exclude
 * lists of integer collection ids. Getters create an empty collection on first read, and setters
 * call SetDirty only when a different instance is assigned, so adding to a returned list does not
 * mark the filter dirty. GetConfig and SetConfig add the four lists to the PelsaVelDict produced
 * by the base class, and the ISerializable members store the same four fields for binary
 * serialization.
 */
using System;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Collections.Generic;

using MiteVex.Common.Messages;
using MiteVex.Common.Util;
using IRegistrationFilterConfig = MiteVex.GarlaTro.Messages.Interfaces.IRegistrationFilterConfig;

namespace MiteVex.GarlaTro.Messages
{
	[Serializable]
	public class EDirClassFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
	{
		/// <summary>
		/// These fields stay null until a getter, SetConfig, the copy constructor or
		/// deserialization fills them, and GetConfig and GetObjectData read the fields, not the
		/// getters, so they can pass null along.
		/// </summary>
		private StringCollection includeList;
		private StringCollection excludeList;
		private List<int> includeCollections;
		private List<int> excludeCollections;

		public EDirClassFilterConfig() : base()
		{}
		public EDirClassFilterConfig(EDirClassFilterConfig original) : base(original)
		{
			// Each collection is cloned, so later edits to the copy's lists do not reach the
			// original.
			includeList = StringUtil.CloneStringCollection(original.includeList);
			excludeList = StringUtil.CloneStringCollection(original.excludeList);
			includeCollections = ListOfInt.Clone(original.includeCollections);
			excludeCollections = ListOfInt.Clone(original.excludeCollections);
		}

		public override int ClassSchemaRevision {get{return(2);}}

		public StringCollection IncludeList
		{
			get
			{
				// Created lazily so callers can add items without a null check; creating the list
				// does not call SetDirty.
				if (includeList == null)
				{
					includeList = new StringCollection();
				}
				return(includeList);
			}
			set
			{
				// StringCollection and List<int> compare by reference here, so reassigning the
				// same instance after editing its contents does not call SetDirty.
				if (includeList != value)
				{
					includeList = value;
					this.SetDirty();
				}
			}
		}
		public StringCollection ExcludeList
		{
			get
			{
				if (excludeList == null)
				{
					excludeList = new StringCollection();
				}
				return(excludeList);
			}
			set
			{
				if (excludeList != value)
				{
					excludeList = value;
					this.SetDirty();
				}
			}
		}
		public List<int> IncludeCollections
		{
			get
			{
				if (includeCollections == null) { includeCollections = new List<int>(); }
				return(includeCollections);
			}
			set
			{
				if (includeCollections != value)
				{
					includeCollections = value;
					SetDirty();
				}
			}
		}
		public List<int> ExcludeCollections
		{
			get
			{
				if (excludeCollections == null) {excludeCollections = new List<int>();}
				return(excludeCollections);
			}
			set
			{
				if (excludeCollections != value)
				{
					excludeCollections = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Base entries go in first; these four keys are then added or overwritten.
		/// </summary>
		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();

			config["includeList"] =
				PelsaVelArray.FromStringCollection(includeList);
			config["excludeList"] =
				PelsaVelArray.FromStringCollection(excludeList);
			config["includeCollections"] =
				PelsaVelArray.FromIntList(includeCollections);
			config["excludeCollections"] =
				PelsaVelArray.FromIntList(excludeCollections);

			return(config);
		}

		public override void SetConfig(PelsaVelDict config)
		{
			// Base state is restored first, and each list is then assigned through its property,
			// so SetDirty runs whenever the parsed collection is a new instance.
			base.SetConfig(config);

			IncludeList =
				RegistrationFilterBase.stringCollectionFromConfigProperty(config, "includeList");
			ExcludeList =
				RegistrationFilterBase.stringCollectionFromConfigProperty(config, "excludeList");
			IncludeCollections =
				RegistrationFilterBase.listOfIntFromConfigProperty(config, "includeCollections");
			ExcludeCollections =
				RegistrationFilterBase.listOfIntFromConfigProperty(config, "excludeCollections");
		}

		public override int GetTypeIndex()
		{
			return(5);
		}

		#region ISerializable Members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected EDirClassFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Restores exactly the four keys written in GetObjectData; a list that was null when
			// saved comes back null.
			includeList        =
				(StringCollection)info.GetValue("includeList", typeof(StringCollection));
			excludeList        =
				(StringCollection)info.GetValue("excludeList", typeof(StringCollection));
			includeCollections =
				(List<int>)info.GetValue("includeCollections", typeof(List<int>));
			excludeCollections =
				(List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("includeList",        includeList);
			info.AddValue("excludeList",        excludeList);
			info.AddValue("includeCollections", includeCollections);
			info.AddValue("excludeCollections", excludeCollections);
		}
		#endregion
		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Explicit interface member that forwards both reads and writes to the inherited
		/// PersistenceStatus property.
		/// </summary>
		MiteVex.Common.Messages.Enumerations.PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get
			{
				return(PersistenceStatus);
			}
			set
			{
				PersistenceStatus = value;
			}
		}
		#endregion
	}
}
