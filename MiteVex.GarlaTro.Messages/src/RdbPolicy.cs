/*
 * Models a persistent policy record with two long ids, a Guid, a name, a description and an
 * integer source value. Each setter calls the inherited SetDirty only when the new value differs.
 * The copy constructor assigns fields directly, bypassing that tracking. The PersistenceStatus
 * constructor hands the status to PersistentBase. Serialization writes the six fields after the
 * base state, and the protected constructor reads them back under the same keys.
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Security.Permissions;
	using System.Runtime.Serialization;

	using MiteVex.Common.Messages;
	using MiteVex.Common.Messages.Enumerations;

	[Serializable]
	public class RdbPolicy : PersistentBase, ISerializable
	{
		#region private members
		private long policyId;
		private long policyConfigId;
		/// <summary>
		/// Defaults: ids and source 0, an empty Guid, and empty strings.
		/// </summary>
		private Guid guid = Guid.Empty;
		private string name = String.Empty;
		private string description = String.Empty;
		private int	policySource;
		#endregion


		#region constructors
		public RdbPolicy()
		{
		}

		/// <summary>
		/// Constructor used for de-serialization only
		/// </summary>
		public RdbPolicy( PersistenceStatus status ) : base( status )
		{
		}


		#endregion constructors

		/// <summary>
		/// Clone constructor
		/// </summary>
		public RdbPolicy( RdbPolicy original ) : base(original)
		{
			// Direct field copies bypass the setters, so none of these assignments calls SetDirty.
			this.policyId = original.policyId;
			this.policyConfigId = original.policyConfigId;
			this.guid=original.guid;
			this.name    = original.name;
			this.description = original.description;
			this.policySource=original.policySource;
		}
		#region public properties

		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}

		public long PolicyId
		{
			get { return policyId; }
			set
			{
				// Example: setting PolicyId to 5 when it is already 5 leaves the dirty state
				// alone; setting it to 6 calls SetDirty.
				if( policyId != value )
				{
					policyId = value;
					
					this.SetDirty();
				}
			}
		}


		public long PolicyConfigId
		{
			get { return policyConfigId; }
			set
			{
				if( policyConfigId != value )
				{
					policyConfigId = value;
					
					this.SetDirty();
				}
			}
		}


		public Guid Guid
		{
			get { return guid; }
			set
			{
				if( guid != value )
				{
					guid = value;
					
					this.SetDirty();
				}
			}
		}


		public string Name
		{
			get { return name; }
			set
			{
				// String != compares contents, so assigning an equal but separate string instance
				// does not mark the record dirty.
				if( name != value )
				{
					name = value;
					
					this.SetDirty();
				}
			}
		}


		public string Description
		{
			get { return description; }
			set
			{
				if( description != value )
				{
					description = value;
					
					this.SetDirty();
				}
			}
		}

		public int PolicySource
		{
			get { return policySource; }
			set
			{
				if( policySource != value )
				{
					policySource = value;
					
					this.SetDirty();
				}
			}
		}
		#endregion

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected RdbPolicy(SerializationInfo info, StreamingContext context)
			:					base(info, context)
		{
			policyId = info.GetInt64("policyId");
			policyConfigId = info.GetInt64("policyConfigId");

			// SerializationInfo has no typed Guid getter, so the value is fetched with GetValue
			// and unboxed.
			guid = (Guid)info.GetValue("guid", typeof(Guid));
			name = info.GetString("name");
			description = info.GetString("description");
			policySource = info.GetInt32("policySource");

		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base state is written first into the same SerializationInfo that receives the
			// six policy keys.
			base.GetObjectData (info, context);

			info.AddValue("policyId", policyId);
			info.AddValue("policyConfigId", policyConfigId);
			info.AddValue("guid", guid);
			info.AddValue("name", name);
			info.AddValue("description", description);
			info.AddValue("policySource", policySource);
		}
	}
}
