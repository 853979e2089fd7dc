/*
 * Holds a registration filter built from Windows AD context entries: include and exclude lists of
 * FilterContext, include and exclude lists of integer ids, and an older untyped context list and
 * include flag that carry Obsolete yet are still copied, configured and serialized. State travels
 * through the copy constructor, the PelsaVelDict GetConfig/SetConfig pair, and the
 * GetObjectData/deserializing constructor pair, and each path handles all six fields. Getters
 * create empty lists on demand, while serialization keeps null fields as null.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using System.Collections;
using System.Collections.Generic;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.GarlaTro.Messages.Enumerations;
using MiteVex.Common.Util;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Event filter with Windows AD context data.
	/// </summary>
	[Serializable()]
	public class WindowsAdContextFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		#region Private Fields
		/// <summary>
		/// Obsolete only warns callers; every state path in this class still reads and writes this
		/// list, under "values" in the configuration dictionary and "contextList" in serialization.
		/// </summary>
		[Obsolete]
		private ArrayList contextList;

		private List<FilterContext> includeList;
		private List<FilterContext> excludeList;
		/// <summary>
		/// The class only stores, copies and transfers these ids; it never looks inside them.
		/// </summary>
		private List<int> includeCollections;
		private List<int> excludeCollections;
		[Obsolete]
		private bool include = true;
		#endregion Private Fields
		#region constructors
		public WindowsAdContextFilterConfig() :base()
		{
		}

		public WindowsAdContextFilterConfig(WindowsAdContextFilterConfig original)
            : base(original)
		{
			this.include = original.include;
			// Each list goes to a copy helper that matches its element type, rather than the
			// original list reference being shared.
			this.contextList = FilterHelper.cloneUntypeFilterContextList(original.contextList);
			this.includeList = FilterHelper.cloneFilterContextList(original.includeList);
			this.excludeList = FilterHelper.cloneFilterContextList(original.excludeList);
			this.includeCollections = ListOfInt.Clone(original.includeCollections);
			this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
		}
		#endregion construction 
		#region Schema class versioning

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#endregion Schema class versioning
		#region Public Property Methods
		public bool Include
		{
			get { return include; }
			set
			{
				if(this.include != value)
				{
					this.include = value;
					this.SetDirty();
				}
			}
		}

		public ArrayList ContextList
		{
			get 
			{
				if (this.contextList == null)
				{
					this.contextList = new ArrayList();
				}
				return this.contextList; 
			}
			set 
			{
				// Assigning a different list reference calls SetDirty; editing the returned list
				// in place does not.
				if(this.contextList != value)
				{
					this.contextList = value;
					this.SetDirty();
				}
			}
		}
		
		public List<FilterContext> IncludeList
		{
			get 
			{
				if (includeList == null)
				{
					includeList = new List<FilterContext>();
				}
				return this.includeList; 
			}
			set 
			{
				if(this.includeList != value)
				{
					this.includeList = value;
					this.SetDirty();
				}
			}
		}

		public List<FilterContext> ExcludeList
		{
			get 
			{
				if (excludeList == null)
				{
					excludeList = new List<FilterContext>();
				}
				return this.excludeList; 
			}
			set 
			{
				if(this.excludeList != value)
				{
					this.excludeList = value;
					this.SetDirty();
				}
			}
		}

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
				if(this.includeCollections != value)
				{
					this.includeCollections = value;
					this.SetDirty();
				}
			}
		}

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
				if(this.excludeCollections != value)
				{
					this.excludeCollections = value;
					this.SetDirty();
				}
			}
		}

		#endregion Public Property Methods
        #region Configuration
		public override PelsaVelDict  GetConfig()
		{
			// The base class fills the dictionary first; the three FilterContext-based lists are
			// then read through their getters, so a null field is replaced by a stored empty list
			// before conversion.
			PelsaVelDict dictionary = base.GetConfig();
			dictionary["include"] = this.Include;
			// The untyped list is written under "values", while serialization names it
			// "contextList".
			dictionary["values"] = FilterHelper.getUntypedFilterContextList(this.ContextList);
			dictionary["includeList"] = FilterHelper.getFilterContextList(this.IncludeList);
			dictionary["excludeList"] = FilterHelper.getFilterContextList(this.ExcludeList);
			// These two pass the fields themselves rather than the getters, so this method does
			// not create empty lists for them.
			dictionary["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
			dictionary["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
			return dictionary;
		}

		public override void SetConfig(PelsaVelDict config)
		{
            // Base settings are applied first; each property assignment after it calls SetDirty
            // only if the new value differs from the stored one, which for lists means a different
            // reference.
            base.SetConfig(config);
			this.Include				= boolFromConfigProperty(config, "include");
			this.ContextList			= FilterHelper.setUntypedFilterContextList(config, "values");
			this.IncludeList			= FilterHelper.setFilterContextList(config, "includeList");
			this.ExcludeList			= FilterHelper.setFilterContextList(config, "excludeList");
			this.IncludeCollections     = listOfIntFromConfigProperty(config, "includeCollections");
			this.ExcludeCollections     = listOfIntFromConfigProperty(config, "excludeCollections");
		}
		#endregion configuration

		#region helper methods
		public override int GetTypeIndex()
		{
			// this is not achievable with reflection.
			return RegistrationFilterTags.kWindowsAdContextIndex;
		}

		#endregion helper methods

		#region Deserializing constructors
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected WindowsAdContextFilterConfig(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Each name must have been written by GetObjectData; SerializationInfo throws
			// SerializationException for a name that is not present.
			include					 = info.GetBoolean("include");
			contextList				 = (ArrayList)info.GetValue("contextList", typeof(ArrayList));
			this.includeList         = (List<FilterContext>)info.GetValue("includeList", typeof(List<FilterContext>));
			this.excludeList         = (List<FilterContext>)info.GetValue("excludeList", typeof(List<FilterContext>));
			this.includeCollections  = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			this.excludeCollections  = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}
		#endregion Deserializing constructors
		#region ISerializable Members
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);				// Serialize base-class fields
			// Serialize fields declared at this level.
			info.AddValue("include", this.include);
			info.AddValue("contextList", this.contextList);
			info.AddValue("includeList", this.includeList);
			info.AddValue("excludeList", this.excludeList);
			info.AddValue("includeCollections", this.includeCollections);
			info.AddValue("excludeCollections", this.excludeCollections);
		}
		#endregion ISerializable Members
		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Explicit interface member that forwards to the inherited PersistenceStatus, so interface
		/// callers see the same value as class callers.
		/// </summary>
		MiteVex.Common.Messages.Enumerations.PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get { return PersistenceStatus; }
			set { PersistenceStatus = value; }
		}

		#endregion
	}
}
