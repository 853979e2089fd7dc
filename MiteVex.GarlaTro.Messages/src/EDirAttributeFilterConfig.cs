using System;
using System.Collections;
using System.Collections.Generic;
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
	/// Properties for an eDir attribute filter
	/// </summary>
	[Serializable]
	public class EDirAttributeFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		// private variables
		[Obsolete]
		private ArrayList attributeList;

		/// <summary>
		/// This defaults to true, so a filter built with the empty constructor counts as an include
		/// filter under the older include/attributeList pair.
		/// </summary>
		[Obsolete]
		private bool include = true;

		/// <summary>
		/// The include/exclude lists and collection ids are the newer form and sit alongside the
		/// obsolete pair. Each list may be null until its property is read.
		/// </summary>
		private StringCollection includeList;
		private StringCollection excludeList;

		private List<int> includeCollections;
		private List<int> excludeCollections;

		/// <summary>
		/// Construct an uninitalized object.
		/// </summary>
		public EDirAttributeFilterConfig()
		{
		}

		/// <summary>
		/// Construct, explicitly replicating the supplied object.
		/// </summary>
		/// <param name="original">The EDirAttributeFilterConfig object to copy from.</param>
		public EDirAttributeFilterConfig(EDirAttributeFilterConfig original) 
			: base(original)
		{
			// The obsolete fields are still copied so a copy carries the same data in both forms.
			include = original.include;
			attributeList = FilterHelper.cloneStringArrayList(original.attributeList);

			// The copy gets its own lists, so editing the copy's lists leaves the original's
			// untouched.
			includeList = StringUtil.CloneStringCollection(original.includeList);
			excludeList = StringUtil.CloneStringCollection(original.excludeList);

			includeCollections = ListOfInt.Clone(original.includeCollections);
			excludeCollections = ListOfInt.Clone(original.excludeCollections);
		}

		/// <summary>
		/// Class schema version (for serialization support).
		/// </summary>
	    public override int ClassSchemaRevision
		{
			// Revision 2, because this class carries the newer list fields as well as the obsolete
			// pair.
			get { return 2; }
		}

		/// <summary>
		/// Gets or sets Include
		/// </summary>
		[Obsolete]
		public bool Include
		{
			get  { return this.include; }
			set
			{
				if (this.include != value)
				{
					this.include = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets AttributeList
		/// </summary>
		[Obsolete]
		public ArrayList AttributeList
		{
			get
			{
				if (this.attributeList == null)
				{
					this.attributeList = new ArrayList();
				}
				return this.attributeList;
			}
			set
			{
				if (this.attributeList != value)
				{
					this.attributeList = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets IncludeList
		/// </summary>
		public StringCollection IncludeList
		{
			// The getter never returns null; the first read creates an empty list. Only assigning
			// a different reference calls SetDirty.
			get
			{
				if (this.includeList == null)
				{
					this.includeList = new StringCollection();
				}
				return this.includeList;
			}
			set
			{
				if (this.includeList != value)
				{
					this.includeList = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets ExcludeList
		/// </summary>
		public StringCollection ExcludeList
		{
			get
			{
				if (this.excludeList == null)
				{
					this.excludeList = new StringCollection();
				}
				return this.excludeList;
			}
			set
			{
				if (this.excludeList != value)
				{
					this.excludeList = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// List of included collections
		/// </summary>
		public List<int> IncludeCollections
		{
			get
			{
				if (this.includeCollections == null)
				{
					this.includeCollections = new List<int>();
				}
				return this.includeCollections;
			}
			set
			{
				if (this.includeCollections != value)
				{
					this.includeCollections = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// List of excluded collections
		/// </summary>
		public List<int> ExcludeCollections
		{
			get
			{
				if (this.excludeCollections == null)
				{
					this.excludeCollections = new List<int>();
				}
				return this.excludeCollections;
			}
			set
			{
				if (this.excludeCollections != value)
				{
					this.excludeCollections = value;
					SetDirty();
				}
			}
		}
		/// <summary>
		/// Return raw message containing the values of this object.
		/// </summary>
		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();
			// The obsolete pair is read through the properties, so AttributeList is never null
			// here. The newer lists are read from the fields and may be passed as null.
			config["include"] = Include;
			config["values"] = PelsaVelArray.FromArrayList(AttributeList);

			config["includeList"] = PelsaVelArray.FromStringCollection(this.includeList);
			config["excludeList"] = PelsaVelArray.FromStringCollection(this.excludeList);

			config["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
			config["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
			return config;
		}

		/// <summary>
		/// Use the supplied raw message to set the values of this object.
		/// </summary>
		public override void SetConfig(PelsaVelDict config)
		{
			// The base class goes first so the shared filter settings load before this class's own
			// keys.
			base.SetConfig(config);
			// Every value goes through a property setter, so each key that yields a new reference
			// marks the object dirty.
			Include = boolFromConfigProperty(config, "include");
			AttributeList = arrayListFromConfigProperty(config, "values");

			IncludeList = stringCollectionFromConfigProperty(config, "includeList");
			ExcludeList = stringCollectionFromConfigProperty(config, "excludeList");

			IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
			ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
		}

		/// <summary>
		/// Gets the type of this filter
		/// </summary>
		public override int GetTypeIndex()
		{
			// Receivers tell filter kinds apart by this index.
			return RegistrationFilterTags.kEDirAttributeIndex;
		}

		#region Serialization Support

		/// <summary>
		/// A "special" constructor used only to deserialize this class out of a binary stream.
		/// </summary>
		// ReSharper disable UnusedMember.Local
		// ReSharper disable UnusedParameter.Local
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected EDirAttributeFilterConfig(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
			// Every key here is required. A stream written without one of them makes GetBoolean or
			// GetValue throw.
			this.include				= info.GetBoolean("include");
			this.attributeList			= (ArrayList)info.GetValue("attributeList", typeof(ArrayList));

			this.includeList			= (StringCollection)info.GetValue("includeList", typeof(StringCollection));
			this.excludeList			= (StringCollection)info.GetValue("excludeList", typeof(StringCollection));

			this.includeCollections		= (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			this.excludeCollections		= (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
	    }
		// ReSharper restore UnusedMember.Local
		// ReSharper restore UnusedParameter.Local

		/// <summary>
		/// Called during serialization of this class out to a binary stream.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("include", this.include);
			info.AddValue("attributeList", this.attributeList);

			info.AddValue("includeList", this.includeList);
			info.AddValue("excludeList", this.excludeList);

			info.AddValue("includeCollections", this.includeCollections);
			info.AddValue("excludeCollections", this.excludeCollections);
	    }

		#endregion // end Serialization Support

		/// <summary>
		/// This explicit interface member only forwards to the base property.
		/// </summary>
		PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get { return base.PersistenceStatus; }
			set { base.PersistenceStatus = value; }
		}
	}
}
