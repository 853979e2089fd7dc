/*
 * Holds an agent's identity, address, heartbeat and attempt times, a revision, two hashtables of
 * module status and features, and policy and collection revisions, and carries them through .NET
 * serialization. The copy constructor and the serialization pair move the same set of fields.
 * Reading loads the two tables and the two revisions only when a stored schema value is 2 or
 * higher, so older stored data still loads. The table getters create empty tables on first access,
 * so callers can add entries without null checks.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages

{
	[Serializable]
	public class AgentInfo : MessageBase, ISerializable
	{
		ClientId		id			= null;
		string			uri			= string.Empty;
		DateTime		lastHeartbeat	= DateTime.MinValue;
		DateTime		lastAttempt		= DateTime.MinValue;
		/// <summary>
		/// Stamped at construction; the copy constructor and deserialization both replace it with
		/// the source's value.
		/// </summary>
		DateTime		currentTime		= DateTime.Now;
		/// <summary>
		/// No property exposes this revision; it is only copied and serialized.
		/// </summary>
		long			revision		= 0;
		Hashtable		moduleStatus	= null;
		Hashtable		agentFeatures = null;

		/// <summary>
		/// New instances keep -1 here, and so does stored data too old to carry the revision.
		/// </summary>
		long policiesRevision			= -1;
		long collectionsRevision		= -1;

		public AgentInfo()
		{
		}

		/// <summary>
		/// The copy carries over module status, agent features and both policy revisions.
		/// It also throws if the original has no id.
		/// </summary>
		public AgentInfo( AgentInfo original ) : base( original )
		{
			this.id = new ClientId( original.id );
			this.uri = original.uri;
			this.lastHeartbeat = original.lastHeartbeat;
			this.lastAttempt = original.lastAttempt;
			this.currentTime	= original.currentTime;
			this.revision = original.revision;
			// Hashtable.Clone is shallow: the copy gets its own table, so adding or removing
			// entries leaves the original unchanged, but the stored values are the same objects.
			this.moduleStatus = original.moduleStatus == null ? null : (Hashtable)original.moduleStatus.Clone();
			this.agentFeatures = original.agentFeatures == null ? null : (Hashtable)original.agentFeatures.Clone();
			this.policiesRevision = original.policiesRevision;
			this.collectionsRevision = original.collectionsRevision;
		}

		public override int ClassSchemaRevision
		{
			// Equals the threshold of 2 that the deserializing constructor requires of the stored
			// csv value before it reads the tables and revisions.
			get { return 2;}
		}

		public ClientId Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Uri
		{
			get
			{
				return this.uri;
			}
			set
			{
				this.uri = value;
			}
		}

		public DateTime LastHeartbeat
		{
			get
			{
				return this.lastHeartbeat;
			}
			set
			{
				this.lastHeartbeat = value;
			}
		}

		public DateTime LastAttempt
		{
			get
			{
				return this.lastAttempt;
			}
			set
			{
				this.lastAttempt = value;
			}
		}

		public DateTime CurrentTime
		{
			get { return this.currentTime; }
			set { this.currentTime = value; }
		}
		public long PoliciesRevision
		{
			get { return this.policiesRevision; }
			set { this.policiesRevision = value; }
		}
		public long CollectionsRevision
		{
			get { return this.collectionsRevision; }
			set { this.collectionsRevision = value; }
		}

		public Hashtable ModuleStatus
		{
			get
			{
				// The new table is kept in the field, so after one read through this getter,
				// serialization writes an empty table instead of null.
				if ( this.moduleStatus == null )
				{
					this.moduleStatus = new Hashtable();
				}
				return this.moduleStatus;
			}

			set { this.moduleStatus = value; }
		}

		public Hashtable AgentFeatures
		{
			get
			{
				// Same lazy creation as ModuleStatus.
				if ( this.agentFeatures == null )
				{
					this.agentFeatures = new Hashtable();
				}

				return this.agentFeatures;
			}
			set
			{

				this.agentFeatures = value;
			}
		}

		#region ISerializable Members

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		protected AgentInfo( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			this.id					= (ClientId)info.GetValue( "id",typeof(ClientId) );
			this.uri				= info.GetString( "uri" );
			this.lastHeartbeat		= info.GetDateTime( "lastHeartbeat" );
			this.lastAttempt		= info.GetDateTime( "lastAttempt" );
			this.currentTime		= info.GetDateTime( "currentTime" );
			this.revision			= info.GetInt64( "revision" );
			// With older data these stay null, and the getters later replace them with empty
			// tables.
			this.moduleStatus = null;
			this.agentFeatures = null;

			// Any exception while reading the optional members is swallowed. Fields assigned
			// before the failure keep their new values and the rest keep their defaults. For
			// example, if reading agentFeatures throws, moduleStatus stays loaded and both
			// revisions stay at -1.
			try
			{
				// Data without the extra members is treated as older. The "_csv" value gates the
				// two tables and the two revisions, and only version 2 or later carries them; data
				// written without the revisions leaves them at -1.
				if ( info.MemberCount > 6 ) // Some versions of AgentInfo pre-serialization didn't have _csv
				{
					int csv		= info.GetInt32 			(	RegistrationFilterTags.kCsv		);

					if ( csv >= 2 )
					{
						this.moduleStatus		= (Hashtable)info.GetValue("moduleStatus", typeof(Hashtable));
						this.agentFeatures		= (Hashtable)info.GetValue("agentFeatures", typeof(Hashtable));
						this.policiesRevision		= info.GetInt64("policiesRevision");
						this.collectionsRevision	= info.GetInt64("collectionsRevision");
					}
				}
			}
			catch
			{
			}
		}

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first, matching the base(info, context) call that begins
			// reading.
			base.GetObjectData(info, context);

			// Every field is written unconditionally, null tables included; these keys must match
			// the names read in the deserializing constructor.
			info.AddValue("id", this.id);
			info.AddValue("uri", this.uri);
			info.AddValue("lastHeartbeat", this.lastHeartbeat);
			info.AddValue("lastAttempt", this.lastAttempt);
			info.AddValue("currentTime", this.currentTime);
			info.AddValue("revision", this.revision);
			info.AddValue("moduleStatus", this.moduleStatus);
			info.AddValue("agentFeatures", this.agentFeatures);
			info.AddValue("policiesRevision", this.policiesRevision);
			info.AddValue("collectionsRevision", this.collectionsRevision);
		}

				#endregion ISerializable Members
	}
}
