/*
 * Holds an eDirectory object registration filter as four lists, on top of the state
 * RegistrationFilterBase keeps: include and exclude string lists, and include and exclude integer
 * lists. GetConfig and SetConfig map the four lists to and from a PelsaVelDict under the keys
 * includeList, excludeList, includeCollections and excludeCollections. GetObjectData and the
 * protected constructor carry the same fields through .NET serialization under the same names.
 * Property getters create empty lists on first read, and setters call SetDirty only when a
 * different list instance is assigned. GetTypeIndex tags the filter with kEDirObjectIndex.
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
	/// Message object that defines the Communication Filter for an eDirectory object
	/// </summary>
    /// <remarks>
	/// This class inhereits from <c>RegistrationFilterBase</c>
	/// </remarks>
	[Serializable]
    public class EDirObjectFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public EDirObjectFilterConfig()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="original">EDirObjectFilterConfig to copy</param>
        public EDirObjectFilterConfig(EDirObjectFilterConfig original)
            : base(original)
		{
			// Only these four fields are set here; all other state comes from the base copy
			// constructor. Each field is passed through a helper rather than assigned from the
			// original directly.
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
				// A null field, as the default constructor leaves it, is replaced here with an
				// empty collection without calling SetDirty, so reading the property never marks
				// the object changed.
				if (includeList == null)
				{
					includeList = new StringCollection();
				}

				return includeList;
			}

			set
			{
				// The check is by reference. Assigning the same instance again leaves the dirty
				// state alone, while a different instance with equal contents still calls
				// SetDirty. Adding to or removing from the returned collection never reaches
				// SetDirty.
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
				// Same lazy creation as IncludeList, so a reader gets an empty List<int> instead
				// of null.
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
		/// These stay null until a getter, SetConfig or a constructor fills them. GetConfig and
		/// GetObjectData read the fields directly, so they can see null where the properties would
		/// return an empty list.
		/// </summary>
		StringCollection includeList;
		StringCollection excludeList;
		System.Collections.Generic.List<int>  includeCollections;
		System.Collections.Generic.List<int>  excludeCollections;

		#region Config Mapping

        /// <summary>
        /// Get the message's configuration properties
        /// </summary>
        /// <returns>Message's configuration properties</returns>
		public override PelsaVelDict GetConfig()
		{
			// The dictionary from the base class is extended in place; if the base already holds
			// one of the four keys below, that entry is replaced.
			PelsaVelDict config = base.GetConfig();

			// These keys are the ones SetConfig reads back; renaming one side without the other
			// breaks the round trip.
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

			// Assigning through the properties means that whenever the helper returns an instance
			// different from the current list, SetDirty is called, so loading a configuration can
			// mark the object dirty.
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
			// Identifies this filter as the eDirectory object type among the
			// RegistrationFilterTags indexes.
			return RegistrationFilterTags.kEDirObjectIndex;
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
        protected EDirObjectFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
            // Fields are set directly, bypassing the setters, so deserializing never calls
            // SetDirty. Each name must exist in the stream, since SerializationInfo.GetValue
            // throws SerializationException for a missing one.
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

			// These names must match those read in the deserialization constructor; null fields
			// are stored as null and come back as null.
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
                // The explicit interface member only forwards to the base property, so both views
                // read and write the same status.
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
