/*
 * Holds a Windows AD object filter made of include and exclude string lists and include and
 * exclude int lists, plus an obsolete include flag and object list. Getters create an empty list
 * when the field is null, and setters call SetDirty when a different value or list reference is
 * assigned. GetConfig and SetConfig map each of the six fields to its own PelsaVelDict key. The
 * ISerializable pair does the same with its own set of keys, which must match between reading and
 * writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;

using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	[Serializable()]
	public class WindowsAdObjectFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
	{
		/// <summary>
		/// Defaults to true, so a new filter that is never configured reports Include as true.
		/// </summary>
		[Obsolete()]
		private bool include = true;

		[Obsolete()]
		private System.Collections.ArrayList objectList;

		private StringCollection includeList;

		private StringCollection excludeList;

		private List<int> includeCollections;

		private List<int> excludeCollections;
		
		#region Constructors

		public WindowsAdObjectFilterConfig()
		{
		}

		public WindowsAdObjectFilterConfig(WindowsAdObjectFilterConfig original) : base(original)
		{
			include = original.include;
			// Reads the fields directly, so the lazy getters never run here and null lists in the
			// original reach the helper methods as null.
			objectList = FilterHelper.cloneStringArrayList(original.objectList);
			includeList = StringUtil.CloneStringCollection(original.includeList);
			excludeList = StringUtil.CloneStringCollection(original.excludeList);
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

        #region Include
		[Obsolete()]
		public bool Include
		{
			get
			{
				return include;
			}
			set
			{
				// A change to a different value calls SetDirty; assigning the current value does
				// not.
				if (include != value)
				{
					include = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region ObjectList
		[Obsolete()]
		public System.Collections.ArrayList ObjectList
		{
			get
			{
				// The getter never returns null, but creating the empty list here does not call
				// SetDirty.
				if (objectList == null)
				{
					objectList = new System.Collections.ArrayList();
				}
				return objectList;
			}
			set
			{
				// Compares references only: assigning a different list with the same contents
				// calls SetDirty, while editing the returned list in place does not.
				if (!ReferenceEquals(objectList, value))
				{
					objectList = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region IncludeList

		public StringCollection IncludeList
		{
			get
			{
				if (includeList == null)
				{
					includeList = new StringCollection();
				}
				return includeList;
			}
			set
			{
				if (!ReferenceEquals(includeList, value))
				{
					includeList = value;
					SetDirty();
				}
			}
		}

		#endregion

		#region ExcludeList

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

        #region Serialization Support

		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();
			// ObjectList goes through its getter, which creates an empty list if needed, while the
			// four newer lists pass their fields directly and may be null. The object list is
			// written under the key "values", not "objectList".
			config["include"] = Include;
			config["values"] = PelsaVelArray.FromArrayList(ObjectList);
			config["includeList"] = PelsaVelArray.FromStringCollection(includeList);
			config["excludeList"] = PelsaVelArray.FromStringCollection(excludeList);
			config["includeCollections"] = PelsaVelArray.FromIntList(includeCollections);
			config["excludeCollections"] = PelsaVelArray.FromIntList(excludeCollections);
			return config;
		}

		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig(config);
			// Runs after base.SetConfig and assigns through the properties, so each value or list
			// that differs calls SetDirty.
			Include = boolFromConfigProperty(config, "include");
			ObjectList = arrayListFromConfigProperty(config, "values");
			IncludeList = stringCollectionFromConfigProperty(config, "includeList");
			ExcludeList = stringCollectionFromConfigProperty(config, "excludeList");
			IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
			ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
		}

		public override int GetTypeIndex()
		{

			return 8;
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		protected WindowsAdObjectFilterConfig(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Each name must match GetObjectData, since SerializationInfo throws
			// SerializationException for a name that is absent from the stream.
			include = info.GetBoolean("include");
			objectList = (System.Collections.ArrayList)info.GetValue("objectList", typeof(System.Collections.ArrayList));
			includeList = (StringCollection)info.GetValue("includeList", typeof(StringCollection));
			excludeList = (StringCollection)info.GetValue("excludeList", typeof(StringCollection));
			includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("include", include);
			// Writes the fields rather than the properties, so a null list is written as null,
			// read back as null, and recreated empty only when its getter is first used.
			info.AddValue("objectList", objectList);
			info.AddValue("includeList", includeList);
			info.AddValue("excludeList", excludeList);
			info.AddValue("includeCollections", includeCollections);
			info.AddValue("excludeCollections", excludeCollections);
		}
		#endregion

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Forwards to the base class status, so interface callers and the base class share one
		/// value.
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
