/*
 * Holds a registration filter for Active Directory attribute events, beside the state
 * RegistrationFilterBase keeps. It has six parts: the obsolete include flag, true by default, the
 * obsolete ArrayList of attributes, include and exclude string lists, and include and exclude
 * integer lists. GetConfig and SetConfig map all six to and from a PelsaVelDict, storing the
 * attribute list under "values". GetObjectData and the protected constructor carry the same six
 * fields through .NET serialization, where the attribute list is named "attributeList". Getters
 * create empty collections on first read, setters call SetDirty only for a changed value or a
 * different instance, and GetTypeIndex tags the filter with kWindowsAdAttributeIndex.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.Common.Util;
namespace MiteVex.GarlaTro.Messages
{
    /// <summary>
    /// Message object that defines the Communication Filter for an ActiveDirectoryAttribute event type.
    /// It can be used to Include/Exclude an attribute/value pair from monitoring
    /// </summary>
    [Serializable]
    public class WindowsAdAttributeFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WindowsAdAttributeFilterConfig()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="original">WindowsAdAttributeFilterConfig to copy</param>
        public WindowsAdAttributeFilterConfig(WindowsAdAttributeFilterConfig original)
            : base(original)
        {
			// include is a bool and is copied by value; each of the five collection fields goes
			// through a helper instead.
			include = original.include;
            attributeList = FilterHelper.cloneStringArrayList(original.attributeList);
			includeList = StringUtil.CloneStringCollection(original.includeList);
			excludeList = StringUtil.CloneStringCollection(original.excludeList);
			includeCollections = ListOfInt.Clone(original.includeCollections);
			excludeCollections = ListOfInt.Clone(original.excludeCollections);
        }

        /// <summary>
        /// Gets the version number for this class.
        /// </summary>
        /// <remarks>
        /// Revision number of this class.
        /// </remarks>
        public override int ClassSchemaRevision
        {
            get { return 2; }
        }

        #region Properties
        //!!! Obsolete - use Unified filtering
        /// <summary>
		/// Get or set include\exclude flag.
        /// </summary>
		[Obsolete("This member is now obsolete - Use Unified Filtering for the same fuctionality.")]
		public bool Include
		{
			get 
			{
				return include; 
			}

			set
			{
                // Compared by value, so setting the flag to the value it already holds does not
                // call SetDirty.
                if (include != value)
                {
                    include = value;
                    SetDirty();
                }
            }
		}

		//!!! Obsolete - use IncludeList and ExcludeList
		/// <summary>
		/// Get or set the list of inclusion criteria.
		/// </summary>
		[Obsolete("This member is now obsolete - Use IncludeList and ExcludeList.")]
		public ArrayList AttributeList
		{
			get
			{
				// A null list is replaced with an empty ArrayList without calling SetDirty.
				// GetConfig reads through this getter, so "values" is built from a list object
				// even when the field was never set.
				if(attributeList == null)
				{
					attributeList = new ArrayList();
				}

				return attributeList;
			}
			set 
			{
				// This is a reference check only. A new ArrayList with the same items still marks
				// the object dirty, while edits made to the returned list do not.
				if(!ReferenceEquals(attributeList, value))
				{
					attributeList = value; 
					SetDirty();
				}
			}
		}

		public StringCollection IncludeList
		{
			get
			{
				// Same lazy creation as AttributeList, so a reader gets an empty StringCollection,
				// never null.
				if (includeList == null)
				{
					includeList = new StringCollection();
				}

				return includeList;
			}

			set
			{
				// Same reference rule as AttributeList: a different instance calls SetDirty, and
				// in-place edits to the returned collection do not.
				if (!object.ReferenceEquals(includeList, value))
				{
					includeList = value;
					SetDirty();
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

				return excludeList;
			}

			set
			{
				if (!object.ReferenceEquals(excludeList, value))
				{
					excludeList = value;
					SetDirty();
				}
			}

		}

		public System.Collections.Generic.List<int> IncludeCollections
		{
			get
			{
				if (includeCollections == null)
				{
					includeCollections = new   System.Collections.Generic.List<int>();
				}

				return includeCollections;
			}

			set
			{
				if (!object.ReferenceEquals(includeCollections, value))
				{
					includeCollections = value;
					SetDirty();
				}
			}

		}

		public System.Collections.Generic.List<int> ExcludeCollections
		{
			get
			{
				if (excludeCollections == null)
				{
					excludeCollections = new   System.Collections.Generic.List<int>();
				}

				return excludeCollections;
			}

			set
			{
				if (!object.ReferenceEquals(excludeCollections, value))
				{
					excludeCollections = value;
					SetDirty();
				}
			}

		}

		#endregion		// properties

		/// <summary>
		/// The default of true applies only to objects built by the default constructor; the copy
		/// constructor, SetConfig and deserialization each overwrite it.
		/// </summary>
		[Obsolete("This member is now obsolete - Use Unified Filtering for the same fuctionality.")]
		private bool include = true;
        [Obsolete("This member is now obsolete - Use IncludeList and ExcludeList.")]
        private ArrayList attributeList;
		/// <summary>
		/// These four start null. GetConfig passes them to PelsaVelArray straight from the fields,
		/// not through their getters, unlike include and attributeList.
		/// </summary>
		private StringCollection includeList;
		private StringCollection excludeList;
		private System.Collections.Generic.List<int> includeCollections;
		private System.Collections.Generic.List<int> excludeCollections;

		#region Config Mapping

    /// <summary>
        /// Get the message's configuration properties
        /// </summary>
        /// <returns>Message's configuration properties</returns>
		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();

			config["include"] = Include;
			// The attribute list is written under "values", which differs from the "attributeList"
			// name used by GetObjectData; SetConfig reads the same "values" key back.
			config["values"] = PelsaVelArray.FromArrayList(AttributeList);
			config["includeList"] = PelsaVelArray.FromStringCollection(includeList);
			config["excludeList"] = PelsaVelArray.FromStringCollection(excludeList);
			config["includeCollections"] = PelsaVelArray.FromIntList(includeCollections);
			config["excludeCollections"] = PelsaVelArray.FromIntList(excludeCollections);
			return config;
		}

		/// <summary>
		/// Set the message's configuration properties
		/// </summary>
		/// <param name="config">The configuration properties</param>
		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig (config);
			// Each value below is cast directly rather than read through a helper, so a value of
			// the wrong type throws InvalidCastException.
			PelsaVelArray configValue = null;

			// Unboxing needs a bool: a null or non-bool value under "include" throws instead of
			// falling back to the default true.
			Include = (bool)config["include"];

			configValue = (PelsaVelArray)config["values"];
			// The result goes through the AttributeList setter, so an instance different from the
			// current one calls SetDirty.
			AttributeList = PelsaVelArray.ToArrayList(configValue);


			configValue = (PelsaVelArray)config["includeList"];
			IncludeList = PelsaVelArray.ToStringCollection(configValue);

			configValue = (PelsaVelArray)config["excludeList"];
			ExcludeList = PelsaVelArray.ToStringCollection(configValue);


			configValue = (PelsaVelArray)config["includeCollections"];
			IncludeCollections = PelsaVelArray.ToIntList(configValue);

			configValue = (PelsaVelArray)config["excludeCollections"];
			ExcludeCollections = PelsaVelArray.ToIntList(configValue);

		}


		#endregion		// Config Mapping

		#region RegistrationFilterBase Implementation

		/// <exclude />
		public override int GetTypeIndex()
		{
            // Identifies this filter as the Active Directory attribute type among the
            // RegistrationFilterTags indexes.
            return RegistrationFilterTags.kWindowsAdAttributeIndex;
		}

		#endregion		// RegistrationFilterBase Implementation

		#region ISerializable

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">Serialized data.</param>
        /// <param name="context">Streaming context</param>
        /// <exception cref="SerializationException"></exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		protected WindowsAdAttributeFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Fields are set directly, bypassing the setters and SetDirty. GetBoolean and GetValue
			// throw SerializationException when a name is missing from the stream.
			include = info.GetBoolean("include");
			attributeList = (ArrayList)info.GetValue("attributeList", typeof(ArrayList));
			includeList = (StringCollection)info.GetValue("includeList", typeof(StringCollection));
			excludeList = (StringCollection)info.GetValue("excludeList", typeof(StringCollection));
			includeCollections = (System.Collections.Generic.List<int>)info.GetValue("includeCollections", typeof(  System.Collections.Generic.List<int>));
			excludeCollections = (System.Collections.Generic.List<int>)info.GetValue("excludeCollections", typeof(  System.Collections.Generic.List<int>));
		}

		// ISerializable override
		/// <summary>
		/// Serialize the fields of this class.
		/// </summary>
		/// <param name="info">SerializationInfo object to add fields in.</param>
		/// <param name="context">StreamingContext</param>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// These names must match those read back in the deserialization constructor; null
			// collections are written as null and restored as null.
			info.AddValue("include", include);
			info.AddValue("attributeList", attributeList);
			info.AddValue("includeList", includeList);
			info.AddValue("excludeList", excludeList);
			info.AddValue("includeCollections", includeCollections);
			info.AddValue("excludeCollections", excludeCollections);
		}
		#endregion		// ISerializable

        #region IRegistrationFilterConfig Implementtion

        /// <summary>
        /// Get or set the object's Persistence Status.
        /// </summary>
        PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
        {
            get
            {
                // Forwards to the base property, so the interface and the class share one status.
                return base.PersistenceStatus;
            }
            set
            {
                base.PersistenceStatus = value;
            }
        }        

        #endregion      // IRegistrationFilterConfig
    }
}
