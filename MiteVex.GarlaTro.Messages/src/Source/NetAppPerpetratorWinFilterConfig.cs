/*
 * Holds a registration filter of Perpetrator entries to include and exclude, plus int lists of
 * collection ids to include and exclude. The four fields start null, and the public properties
 * create empty lists on first read. GetConfig hands the lists to FilterHelper and PelsaVelArray
 * under four keys. SetConfig reads the same keys back and assigns them through the properties. The
 * copy constructor clones each list through FilterHelper and ListOfInt, and the ISerializable
 * constructor and GetObjectData carry the raw fields under matching names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages.Source
{
	/// <summary>
	/// NetApp Perpetrator Filter Config for CiFS shares
	/// </summary>
	[Serializable]
	internal class NetAppPerpetratorWinFilterConfig : RegistrationFilterBase, 
		IRegistrationFilterConfig, ISerializable
	{
		/// <summary>
		/// The default constructor sets none of these, so code in this class that reads the fields
		/// rather than the properties can see null.
		/// </summary>
		private List<Perpetrator> includeList;
		private List<Perpetrator> excludeList;
		private List<int> includeCollections;
		private List<int> excludeCollections;

		public NetAppPerpetratorWinFilterConfig()
		{}

		public NetAppPerpetratorWinFilterConfig(NetAppPerpetratorWinFilterConfig original)
			: base(original)
		{
			// Reads the original's fields directly, so a list the original never created is passed
			// to the clone helpers as null.
			this.includeList = FilterHelper.clonePerpetratorList(
				original.includeList);
			this.excludeList = FilterHelper.clonePerpetratorList(
				original.excludeList);
			this.includeCollections = ListOfInt.Clone(original.includeCollections);
			this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
		}

        public override int ClassSchemaRevision
		{
            get { return 1; }
		}

        /// <summary>
        /// List of Policies to include
        /// </summary>
        public List<Perpetrator> IncludeList
        {
            get { return includeList ?? (includeList = new List<Perpetrator>()); }
            set
            {
                // Assigning the same list instance again leaves the dirty flag alone, and edits
                // made to the list through the getter never call SetDirty.
                if (includeList != value)
                {
                    includeList = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// List of Policies to exclude
        /// </summary>
        public List<Perpetrator> ExcludeList
        {
            get { return excludeList ?? (excludeList = new List<Perpetrator>()); }
            set
            {
                if (excludeList != value)
                {
                    excludeList = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// List of Storage Ids to include explicitly
        /// </summary>
        public List<int> IncludeCollections
        {
            get { return includeCollections ?? (includeCollections = new List<int>()); }
            set
            {
                if (includeCollections != value)
                {
                    includeCollections = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// List of Storage Ids to exclude
        /// </summary>
        public List<int> ExcludeCollections
        {
            get { return excludeCollections ?? (excludeCollections = new List<int>()); }
            set
            {
                if (excludeCollections != value)
                {
                    excludeCollections = value;
                    SetDirty();
                }
            }
        }

		#region serialization

		/// <summary>
		/// Serialized data into a form that can be sent over the wire.
		/// </summary>
		/// <returns>PelsaVelDict</returns>
		public override PelsaVelDict GetConfig()
		{	
			// The base class fills the dict first; the four keys below are what SetConfig reads
			// back, so renaming one breaks the round trip.
			PelsaVelDict values = base.GetConfig();
			// The fields, not the properties, are passed here, so a list that no property access
			// has created goes out as null.
			values["includeList"] = FilterHelper.getPerpetratorList(this.includeList);
			values["excludeList"] =  FilterHelper.getPerpetratorList(this.excludeList);
			values["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
			values["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
			return values;
		}

		/// <summary>
		/// Retrieve the class data from a PelsaVelDict
		/// </summary>
		/// <param name="config">PelsaVelDict</param>
		public override void SetConfig (PelsaVelDict config)
		{
			base.SetConfig (config);
			// Assigning through the properties calls SetDirty whenever the returned list is a
			// different instance from the current field.
			this.IncludeList = FilterHelper.setPerpetratorList(
				config, "includeList");
			this.ExcludeList = FilterHelper.setPerpetratorList(
				config, "excludeList");
			
			this.IncludeCollections = listOfIntFromConfigProperty(
				config, "includeCollections");
			this.ExcludeCollections = listOfIntFromConfigProperty(
				config, "excludeCollections");
			return;
		}
		#endregion serialization

		#region Required
		public override int GetTypeIndex ()
		{
			return RegistrationFilterTags.kNetAppPerpetratorIndex;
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
		protected NetAppPerpetratorWinFilterConfig( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
		// Key names and types must match the AddValue calls in GetObjectData; a field written as
		// null comes back null.
		this.includeList = (List<Perpetrator>)info.GetValue("includeList", typeof(List<Perpetrator>));
		this.excludeList = (List<Perpetrator>)info.GetValue("excludeList", typeof(List<Perpetrator>));
		this.includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
		this.excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData(info, context);
			// Raw fields are written, so null stays null in the stream, and readers then rely on
			// the lazy properties.
			info.AddValue("includeList", this.includeList);
			info.AddValue("excludeList", this.excludeList);
			info.AddValue("includeCollections", this.includeCollections);
			info.AddValue("excludeCollections", this.excludeCollections);
		}
		#endregion
	}
}
