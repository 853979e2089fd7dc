/*
 * Holds one event-registration filter record: its own id, the registration id it belongs to, a
 * numeric filter type and a configuration string. Each setter calls SetDirty only when the new
 * value differs from the stored one. The copy constructor, the serialization constructor and
 * GetObjectData each handle the same four fields, and the serialization keys must match between
 * reading and writing.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages 
{
	[Serializable()]
	public class ErFilter : PersistentBase, ISerializable 
	{
		int erFilterId;
		int eventRegistrationId;
		int filterType;
		/// <summary>
		/// Starts as an empty string rather than null, so a new filter writes an empty string to
		/// the stream; the Config setter can still store null.
		/// </summary>
		string  config = string.Empty;

		public ErFilter() { }
		public ErFilter(PersistenceStatus status) : base( status ) {}

		public ErFilter(ErFilter original) : base(original)	
		{
			erFilterId = original.erFilterId;
			eventRegistrationId = original.eventRegistrationId;
			filterType = original.filterType;
			config = original.config;
		}

		#region Serialization support

		public override int ClassSchemaRevision {
			get {
				return 1;
			}
		}
		
		public int ErFilterId { 
			get { 
				return erFilterId; 
			} 
			set { 
				// Assigning the value already held leaves the dirty state alone, so only real
				// changes mark the record.
				if( erFilterId != value ) {
					erFilterId = value;
					SetDirty();
				}
			} 
		}
		public int EventRegistrationId { 
			get { 
				return eventRegistrationId; 
			} 
			set { 
				if( eventRegistrationId != value ) {
					eventRegistrationId = value;
					SetDirty();
				}
			} 
		}

		public int FilterType
		{
			get
			{
				return filterType;
			}
			set
			{
				if( filterType != value )
				{
					filterType = value;
					SetDirty();
				}
			}
		}
		
		public string Config { 
			get { 
				return config; 
			} 
			set { 
				// The string != operator compares contents, so assigning an equal string held in a
				// different instance does not call SetDirty.
				if( config != value ) 
				{
					config = value;
					SetDirty();
				}
			} 
		}
		
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		protected ErFilter(SerializationInfo info, StreamingContext context) : base(info, context) {
			// Each key must match the one written in GetObjectData; SerializationInfo throws
			// SerializationException when a requested name is absent from the stream.
			erFilterId = info.GetInt32("erFilterId");
			eventRegistrationId = info.GetInt32("eventRegistrationId");
			filterType = info.GetInt32( "filterType" );
			config = info.GetString( "config" );
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			base.GetObjectData(info, context);
			info.AddValue("erFilterId", erFilterId);
			info.AddValue("eventRegistrationId", eventRegistrationId);
			info.AddValue( "filterType", filterType );
			info.AddValue("config", config);
		}
		#endregion

	}
}
