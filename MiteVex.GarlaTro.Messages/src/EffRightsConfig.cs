/*
 * Carries one configuration record as a serializable message. It holds a Guid, name and
 * description, a numeric system type id, an untyped PelsaVel configuration, creator and modifier
 * names with timestamps, a revision number and an enabled flag. The setters only store values and
 * trigger no change tracking. The copy constructor copies every value through those setters.
 * Serialization writes all eleven fields after the base message data, and the protected
 * constructor reads them back by the same keys.
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Security.Permissions;
	using System.Runtime.Serialization;

	using log4net;

	using MiteVex.Common.Resources;
	using MiteVex.Common.Messages;

	#region class EffRightsConfig
	[Serializable]	
	public class EffRightsConfig : MessageBase, ISerializable
	{
		#region static declarations
		private static readonly ILog log = LogManager.GetLogger( typeof(EffRightsConfig) );
		#endregion

		#region private members
		private			int							systemTypeId;
		private			PelsaVel					config;
		private			bool						enabled;
		/// <summary>
		/// Until set, a new instance has an empty Guid, empty strings, DateTime.MinValue
		/// timestamps, revision 1, a null config, system type 0 and enabled false.
		/// </summary>
		private			Guid						policyIdGuid = Guid.Empty;
		private			string						name = string.Empty;
		private			string						description = string.Empty;
		private			string						createdBy = String.Empty;
		private			DateTime					createdOn = DateTime.MinValue;
		private			string						modifiedBy = String.Empty;
		private			DateTime					modifiedOn = DateTime.MinValue;
		private			int							revision = 1;
		#endregion private vars
		#region constructors


		public EffRightsConfig()
		{
			
		}

		/// <summary>
		/// Clone constructor
		/// </summary>
		public EffRightsConfig( EffRightsConfig original )
			:					base( original )
		{
			PolicyIdGuid = original.PolicyIdGuid;
			Name = original.Name;
			Description = original.Description;
			
			SystemTypeId = original.SystemTypeId;
			// Assigns whatever Config the original holds; no per-field conversion takes place.
			Config = original.Config;
			
			CreatedBy = original.CreatedBy;
			CreatedOn = original.CreatedOn;
			
			ModifiedBy = original.ModifiedBy;
			ModifiedOn = original.ModifiedOn;
			Revision = original.Revision;
			Enabled = original.Enabled;
		}



		#endregion


		#region public properties
		
		public override int ClassSchemaRevision
		{
			get
			{
				return 1; // default
			}
		}
		
		public Guid PolicyIdGuid
		{
			get
			{
				return policyIdGuid;
			}
			set
			{
				// The inequality check guards only the assignment and nothing else runs, so
				// assigning an equal value has the same observable effect as assigning a different
				// one. The same holds for every setter below.
				if( policyIdGuid != value )
				{
					policyIdGuid = value;

				}
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if( name != value )
				{
					name = value;

				}
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if( description != value )
				{
					description = value;

				}
			}
		}

		public int SystemTypeId
		{
			get
			{
				return systemTypeId;
			}
			set
			{
				if( systemTypeId != value )
				{
					systemTypeId = value;

				}
			}
		}
		
		public PelsaVel Config
		{
			get
			{
				return config;
			}
			set
			{
				if( config != value )
				{
					config = value;
				}
			}
		}

		public string CreatedBy
		{
			get{ return createdBy; }
			set
			{
				if( createdBy != value )
				{
					createdBy = value;
				}
			}
		}

		public DateTime CreatedOn
		{
			get{ return createdOn; }
			set
			{
				if( createdOn != value )
				{
					createdOn = value;
				}
			}
		}

		public string ModifiedBy
		{
			get{ return modifiedBy; }
			set
			{
				if( modifiedBy != value )
				{
					modifiedBy = value;
				}
			}
		}

		public DateTime ModifiedOn
		{
			get{ return modifiedOn; }
			set
			{
				if( modifiedOn != value )
				{
					modifiedOn = value;
				}
			}
		}

		public int Revision
		{
			get { return revision; }
			set
			{
				if( revision != value )
				{
					revision = value;
				}
			}
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				// Assigns without a comparison; given the setters above, the result is the same.
				enabled = value;
			}
		}

		#endregion

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected EffRightsConfig(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			// Keys are looked up by name, so reading order does not matter, but every key must
			// exist. GetValue and the typed getters throw SerializationException for a missing
			// name. Guid has no typed getter on SerializationInfo, so it is read through GetValue
			// and unboxed.
			policyIdGuid = (Guid)info.GetValue("policyIdGuid", typeof(Guid));
			name = info.GetString("name");
			description = info.GetString("description");
			
			systemTypeId = info.GetInt32("systemTypeId");
			// If a null config was written, GetValue returns null and the cast yields a null
			// Config.
			config = (PelsaVel)info.GetValue("config", typeof(PelsaVel));
			
			createdBy = info.GetString("createdBy");
			createdOn = info.GetDateTime("createdOn");
			
			modifiedBy = info.GetString("modifiedBy");
			modifiedOn = info.GetDateTime("modifiedOn");

			revision = info.GetInt32("revision");
			enabled = info.GetBoolean("enabled");
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base state goes first into the same SerializationInfo, followed by the eleven keys
			// the deserialization constructor expects.
			base.GetObjectData (info, context);
			
			info.AddValue("policyIdGuid", policyIdGuid);
			info.AddValue("name", name);
			info.AddValue("description", description);
			
			info.AddValue("systemTypeId", systemTypeId);
			info.AddValue("config", config);
			
			info.AddValue("createdBy", createdBy);
			info.AddValue("createdOn", createdOn);
			
			info.AddValue("modifiedBy", modifiedBy);
			info.AddValue("modifiedOn", modifiedOn);
			info.AddValue("revision", revision);
			info.AddValue("enabled", enabled);
		}
	}
	#endregion EffRightsConfig
}
