/*
 * Configuration of one event registration: its id, policy id, event source, a list of registration
 * type ids, name, description, enabled flag, and a Hashtable of per-class registration filters.
 * IsModified reports the object as changed when either its own state or any filter in the table is
 * modified. The copy constructor clones each filter through RegistrationFilterFactory, and
 * CreateDefaultFilters fills the table with one factory-made filter per index. Binary
 * serialization writes every field, including the whole filter table.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Runtime.Serialization;

using log4net;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Enumerations;


namespace MiteVex.GarlaTro.Messages
{
	[Serializable()]
	public class EventRegistrationConfig : PersistentBase, System.Runtime.Serialization.ISerializable
	{
		private int      ercId      = 0;
		private long     policyId   = 0;
		private EventSource eventSource;
		[ObsoleteAttribute]
		private int erTypeId;
		private List<int> erTypeIds;
		private string   name       = string.Empty;
		private string   description       = string.Empty;
		private bool     enabled    = false;
		/// <summary>
		/// Filter table whose keys are the filter indices used in CreateDefaultFilters and whose
		/// values are read back as RegistrationFilterBase and PersistentBase.
		/// </summary>
		private Hashtable classSpecificFilters;

		public EventRegistrationConfig() : base()
		{
		}
		public EventRegistrationConfig(EventRegistrationConfig original)
			: base(original)
		{
			ercId       = original.ercId;
			policyId    = original.policyId;
			eventSource = original.eventSource;
			erTypeId    = original.erTypeId;
			// The type-id list is cloned so that the copy and the original do not share it.
			erTypeIds   = ListOfInt.Clone(original.erTypeIds);
			name        = original.name;
			description = original.description;

			// Read through the property, so a null source table yields an empty one; every filter
			// is cloned while the keys are reused.
			classSpecificFilters   = new Hashtable(original.ClassSpecificFilters.Count);
			foreach (DictionaryEntry entry in original.ClassSpecificFilters)
			{
				classSpecificFilters[entry.Key] =
					RegistrationFilterFactory.CloneFilter((RegistrationFilterBase)entry.Value);
			}

			enabled  = original.enabled;
		}

		public EventRegistrationConfig(PersistenceStatus status) : base(status)
		{
		}

		[ObsoleteAttribute]
		public EventRegistrationConfig(EventRegistrationType ert)
		{
			eventSource = ert.EventSource;
			erTypeId    = ert.ErTypeId;
			// The ErTypeIds getter creates the list before the id is added; fields are set
			// directly here, so SetDirty is not called.
			ErTypeIds.Add(ert.ErTypeId);
			name        = ert.ShortName;
		}

		public override int ClassSchemaRevision { get { return(2) ; } }

		public override bool IsModified
		{
			get
			{
				// Filters are scanned only when the base state is unmodified, and the scan stops
				// at the first modified one: with three filters where the second is modified, two
				// are checked and true is returned.
				bool modified = base.IsModified;

				if (!modified && classSpecificFilters != null)
				{
					foreach (DictionaryEntry entry in classSpecificFilters)
					{
						// A value that is not a PersistentBase makes this cast throw
						// InvalidCastException.
						PersistentBase config = (PersistentBase)entry.Value;
						if (config.IsModified)
						{
							modified = true;
							break;
						}
					}
				}
				return(modified);
			}
		}

		public int ErcId	
		{
			get { return(ercId); }
			set
			{
				if (ercId != value)
				{
					ercId = value;
					SetDirty();
				}
			}
		}
		
		public long PolicyId
		{
			get { return(policyId); }
			set
			{
				if (policyId != value)
				{
					policyId = value;
					SetDirty();
				}
			}
		}

		public EventSource EventSource
		{
			get { return(eventSource); }
			set
			{
				if (eventSource != value)
				{
					eventSource = value;
					SetDirty();
				}
			}
		}

		[ObsoleteAttribute]
		public int ErTypeId
		{
			get { return(erTypeId); }
			set
			{
				if (erTypeId != value)
				{
					erTypeId = value;
					SetDirty();
				}
			}
		}

		public List<int> ErTypeIds
		{
			get
			{
				if (erTypeIds == null) { erTypeIds = new List<int>(); }
				return(erTypeIds);
			}
			set
			{
				if (erTypeIds != value)
				{
					erTypeIds = value;
					SetDirty();
				}
			}
		}
		public string Name
		{
			get { return(name); }
			set
			{
				if (name != value)
				{
					name = value;
					SetDirty();
				}
			}
		}
		public string Description
		{
			get { return(description); }
			set
			{
				if (description != value)
				{
					description = value;
					SetDirty();
				}
			}
		}
		public bool Enabled
		{
			get { return(enabled); }
			set
			{
				if (enabled != value)
				{
					enabled = value;
					SetDirty();
				}
			}
		}

		public Hashtable ClassSpecificFilters
		{
			get
			{
				if (classSpecificFilters == null) { classSpecificFilters = new Hashtable(); }
				return(classSpecificFilters);
			}
			// Replaces the table without calling SetDirty, so the change shows up in IsModified
			// only through the filters it contains.
			set
			{
				classSpecificFilters = value;
			}
		}

		/*
		 * Method to create a set of filters based on the number of RegistrationFilterClasses
		 * that have been defined.
		 */
		public void CreateDefaultFilters()
		{
			// Index i is both the factory argument and the table key; where the factory returns
			// null no entry is stored, and any existing entry under that key stays in place.
			for (int i = 0; i < RegistrationFilterTags.Count; i++)
			{
				RegistrationFilterBase filter = RegistrationFilterFactory.CreateFilter(i);
				RegistrationFilterFactory.ConfigureForEditing(filter);

				if (filter != null)
				{
					ClassSpecificFilters[i] = filter;
				}
			}   
		}

		private static readonly ILog log =
			LogManager.GetLogger(typeof(EventRegistrationConfig));

		#region ISerializable Members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected EventRegistrationConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			ercId                 = info.GetInt32("ercId");
			policyId              = info.GetInt64("policyId");
			// The event source is stored as its integer value, so the enum's numeric values must
			// stay stable for saved data to restore correctly.
			eventSource           = (EventSource)info.GetInt32("eventSource");
			erTypeId              = info.GetInt32("erTypeId");
			erTypeIds             = (List<int>)info.GetValue("erTypeIds", typeof(List<int>));
			name                  = info.GetString("name");
			description           = info.GetString("description");
			enabled               = info.GetBoolean("enabled");
			// The table is restored together with its filter objects, which therefore must be
			// serializable themselves.
			classSpecificFilters  = (Hashtable)
				info.GetValue("classSpecificFilters", typeof(Hashtable));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written before this class's keys, matching the order of the restoring
			// constructor.
			base.GetObjectData(info, context);
			info.AddValue("ercId",  ercId);
			info.AddValue("policyId", policyId);
			info.AddValue("eventSource", (int)eventSource);
			info.AddValue("erTypeId", erTypeId);
			info.AddValue("erTypeIds", erTypeIds);
			info.AddValue("name", name);
			info.AddValue("description", description);
			info.AddValue("enabled", enabled);
			info.AddValue("classSpecificFilters", classSpecificFilters);

		}
		#endregion
	}
}
