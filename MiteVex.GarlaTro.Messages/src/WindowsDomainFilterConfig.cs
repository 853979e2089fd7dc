/*
 * Holds a registration filter for Windows domain users as four lists, beside the state
 * RegistrationFilterBase keeps: include and exclude string lists, and include and exclude integer
 * lists. GetConfig and SetConfig move the four lists to and from a PelsaVelDict. GetObjectData and
 * the protected constructor carry them through .NET serialization. Both paths use the names
 * includeList, excludeList, includeCollections and excludeCollections. Getters turn a null field
 * into an empty collection, setters call SetDirty only for a different instance, and GetTypeIndex
 * reports kWindowsDomainIndex.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Message object that defines the Communication Filter for a WindowsDomainUser
	/// </summary>
    [Serializable]
    public class WindowsDomainFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public WindowsDomainFilterConfig()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="original">WindowsDomainFilterConfig to copy</param>
        public WindowsDomainFilterConfig(WindowsDomainFilterConfig original)
            : base(original)
		{
			// Only the four lists are set here; the base copy constructor handles the inherited
			// state.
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

		public StringCollection IncludeList
		{
			get
			{
				// A null field becomes an empty StringCollection on first read, with no SetDirty
				// call, so callers can add to the result without a null check.
				if (includeList == null)
				{
					includeList = new StringCollection();
				}

				return includeList;
			}

			set
			{
				// This is a reference comparison. Reassigning the same instance does nothing, and
				// a different instance with equal contents still marks the object dirty. In-place
				// edits to the returned list never mark it dirty.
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
				// As with the string lists, a reader always gets a List<int>, never null.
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
		/// Left null by the default constructor. GetConfig and GetObjectData read these fields
		/// directly, not through the getters, so null can be passed on.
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
			// The base dictionary is filled first and the four lists are added to it; an entry the
			// base wrote under one of these keys would be replaced.
			PelsaVelDict config = base.GetConfig();

			// These keys must stay in step with the names SetConfig reads.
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
			// Base state is restored before the four lists, in the same order GetConfig writes
			// them.
			base.SetConfig (config);

			// The helper's result is assigned through the property, so an instance different from
			// the current list calls SetDirty, and loading a configuration can leave the object
			// marked dirty.
			IncludeList = stringCollectionFromConfigProperty(config, "includeList");
			ExcludeList = stringCollectionFromConfigProperty(config, "excludeList");
			IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
			ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
		}

		#endregion		// Config Mapping

		#region RegistrationFilterBase Implementation

		/// <exclude />
		public override int GetTypeIndex()
		{
            // Identifies this filter as the Windows domain type among the RegistrationFilterTags
            // indexes.
            return RegistrationFilterTags.kWindowsDomainIndex;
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
		protected WindowsDomainFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
            // Fields are assigned directly, so deserializing never calls SetDirty; a name missing
            // from the stream makes GetValue throw SerializationException.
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

			// Written under the same names the deserialization constructor reads, so null lists
			// round-trip as null.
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
                // Only forwards to the base property, so the explicit interface view and the class
                // share one status.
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
