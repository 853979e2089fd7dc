using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using log4net;

using MiteVex.Common.Messages;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
    /// <summary>
    /// Windows AD class filter Configuration
    /// </summary>
	[Serializable]
	public class WindowsAdClassFilterConfig : RegistrationFilterBase, 
	IRegistrationFilterConfig, ISerializable
	{
        /// <summary>
        /// Constructor
        /// </summary>
		public WindowsAdClassFilterConfig ()
		{}

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="original"></param>
        public WindowsAdClassFilterConfig(WindowsAdClassFilterConfig original)
            : base(original)
        {
            // set include flag
            this.include = original.include;
            // clone this object
            this.classList = FilterHelper.cloneStringArrayList(original.classList);
            // The copy gets its own collections, so later changes to either object's lists do not
            // reach the other.
            this.includeList = StringUtil.CloneStringCollection(original.includeList);
            this.excludeList = StringUtil.CloneStringCollection(original.excludeList);
            this.includeCollections = ListOfInt.Clone(original.includeCollections);
            this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
        }

		/// <summary>
		/// Bump this when the set of serialized fields changes; this class writes the obsolete
		/// include flag and class list alongside the newer lists.
		/// </summary>
		public override int ClassSchemaRevision
		{
			get { return 2; }
		}

        #region Class Member

		[Obsolete]
        /// <summary>
        /// Include/Exclude flag
        /// </summary>
		private bool include = true;
        /// <summary>
        /// Indicate whether the list holds Include or Exclude list
        /// </summary>
		[Obsolete]
		public bool Include
		{
			get { return include; }
			set
			{
				// SetDirty runs only on a real change; assigning the same value leaves the object
				// clean.
				if (include != value)
				{
					include = value;
					SetDirty();
				}
			}
		}

		[Obsolete]
        /// <summary>
        /// List of Attributes
        /// </summary>
		private ArrayList classList;
        /// <summary>
        /// List of Attributes
        /// </summary>
		[Obsolete]
		public ArrayList ClassList
		{
			// The getter creates an empty list on first read, so callers never see null here even
			// when the field is null.
			get { return classList ?? (classList = new ArrayList ()); }
			set
			{
				// Reference comparison: assigning a different list with the same contents still
				// marks the object dirty.
				if ((classList != value))
				{
					classList = value;
					SetDirty();
				}
			}
		}

        /// <summary>
        /// List of Policies to include
        /// </summary>
        private StringCollection includeList;
        /// <summary>
        /// List of Policies to include
        /// </summary>
        public StringCollection IncludeList
        {
            // Reading through the property allocates the empty collection, which changes what
            // GetConfig later sends for this field.
            get { return includeList ?? (includeList = new StringCollection()); }
            set
            {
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
        private StringCollection excludeList;
        /// <summary>
        /// List of Policies to exclude
        /// </summary>
        public StringCollection ExcludeList
        {
            get { return excludeList ?? (excludeList = new StringCollection()); }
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
        private List<int> includeCollections;
        /// <summary>
        /// List of Storage Ids to include explicitly
        /// </summary>
        public List<int> IncludeCollections
        {
            get { return includeCollections ?? (includeCollections = new List<int>()); }
            set
            {
                // Replacing the list marks the object dirty, but adding to or removing from the
                // returned list does not.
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
        private List<int> excludeCollections;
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

        #endregion Class Member

        #region serialization

        /// <summary>
        /// Serialized data into a form that can be sent over the wire.
        /// </summary>
        /// <returns>PelsaVelDict</returns>
        public override PelsaVelDict GetConfig()
        {
            PelsaVelDict values = base.GetConfig();
            // Include and ClassList are read through their properties, so a null class list goes
            // out as an empty array.
            values["include"] = this.Include;
            values["values"] = PelsaVelArray.FromArrayList(this.ClassList);
            // These four fields are read directly and may still be null here, unlike the two keys
            // above.
            values["includeList"] = PelsaVelArray.FromStringCollection(this.includeList);
            values["excludeList"] = PelsaVelArray.FromStringCollection(this.excludeList);
            values["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
            values["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
            return values;
        }

        /// <summary>
        /// Retrieve the class data from a PelsaVelDict
        /// </summary>
        /// <param name="config">PelsaVelDict</param>
        public override void SetConfig(PelsaVelDict config)
        {
            // The base fields are restored first; every key below must be present, or the indexer
            // and casts will fail.
            base.SetConfig(config);
            PelsaVelArray tmp = null;
            // Assigning through the properties means a rebuilt object is marked dirty whenever any
            // value differs from its current state.
            this.Include = (bool)config["include"];
            // Attribute list
            tmp = (PelsaVelArray)config["values"];
            this.ClassList = PelsaVelArray.ToArrayList(tmp);
            tmp = (PelsaVelArray)config["includeList"];
            this.IncludeList = PelsaVelArray.ToStringCollection(tmp);
            tmp = (PelsaVelArray)config["excludeList"];
            this.ExcludeList = PelsaVelArray.ToStringCollection(tmp);
            tmp = (PelsaVelArray)config["includeCollections"];
            this.IncludeCollections = PelsaVelArray.ToIntList(tmp);
            tmp = (PelsaVelArray)config["excludeCollections"];
            this.ExcludeCollections = PelsaVelArray.ToIntList(tmp);
            return;
        }

        #endregion serialization

        #region Required
        /// <summary>
        /// Implemented by the derived class to return it attribut type
        /// </summary>
        /// <returns>int - attribute type </returns>
        public override int GetTypeIndex()
        {
            // The type index tells a reader which filter class to rebuild from a dictionary, so it
            // must stay unique among filter configs.
            return RegistrationFilterTags.kWindowsAdClassIndex;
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
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected WindowsAdClassFilterConfig(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys read here must match the names written in GetObjectData exactly, or
            // deserialization throws.
            include = info.GetBoolean("include");
            classList = (ArrayList)info.GetValue("classList", typeof(ArrayList));
            includeList = (StringCollection)info.GetValue("includeList", typeof(StringCollection));
            excludeList = (StringCollection)info.GetValue("excludeList", typeof(StringCollection));
            includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
            excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
        }
        /// <summary>
        /// method required by ISerializable
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is written first, matching the base constructor call in the
            // deserialization constructor.
            base.GetObjectData(info, context);
            info.AddValue("include", include);
            // Fields are written raw, so a null list stays null after a round trip rather than
            // becoming empty.
            info.AddValue("classList", classList);
            info.AddValue("includeList", includeList);
            info.AddValue("excludeList", excludeList);
            info.AddValue("includeCollections", includeCollections);
            info.AddValue("excludeCollections", excludeCollections);
        }
        #endregion
    }
}
