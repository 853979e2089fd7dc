/*
 * Defines a registration filter with two flags, IncludeSuccess and IncludeFailure, both on by
 * default. GetConfig adds both flags to the dictionary built by the base filter. SetConfig applies
 * the base config first, then reads the flags back under the same keys. Changing either flag
 * through its property calls SetDirty. The class also supports ISerializable and exposes the
 * inherited PersistenceStatus through IRegistrationFilterConfig.
 */
namespace MiteVex.GarlaTro.Messages
{
	using System;
	using System.Security.Permissions;
	using System.Runtime.Serialization;

	using log4net;

	using MiteVex.Common.Messages;
	using MiteVex.Common.Messages.Enumerations;
	using MiteVex.GarlaTro.Messages.Interfaces;

	[Serializable]
	public class SuccessFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
	{
		#region private members
		/// <summary>
		/// Both flags start true, so a new filter includes both successful and failed entries until
		/// told otherwise.
		/// </summary>
		private bool	includeSuccess = true;

		
		private bool	includeFailure = true;




		#endregion


		#region constructors



		public SuccessFilterConfig()
		{
		}

		/// <summary>
		/// Clone constructor
		/// </summary>
		public SuccessFilterConfig( SuccessFilterConfig original )
			:						base( original )
		{
			// Copies the fields directly, so the copy does not call SetDirty for these flags.
			this.includeSuccess = original.includeSuccess;
			this.includeFailure = original.includeFailure;
		}
		#endregion


		#region public properties
		
		public override int ClassSchemaRevision
		{
			get
			{
				return 1;
			}
		}


		public bool IncludeSuccess
		{
			get
			{
				return includeSuccess;
			}
			set
			{
				if( includeSuccess != value )
				{
					includeSuccess = value;

					this.SetDirty();
				}
			}
		}


		public bool IncludeFailure
		{
			get
			{
				return includeFailure;
			}
			set
			{
				if( includeFailure != value )
				{
					includeFailure = value;

					this.SetDirty();
				}
			}
		}
		#endregion


		#region public methods

		/// <summary>
		/// Creates a PelsaVelDict containing the configuration of this filter
		/// </summary>
		public override PelsaVelDict GetConfig()
		{
			// Starts from the base filter's dictionary so the base keys and these two flags travel
			// together; the two key names must match those read in SetConfig.
			PelsaVelDict messageDict = base.GetConfig();

			messageDict["includeSuccess"] = IncludeSuccess;
			messageDict["includeFailure"] = IncludeFailure;

			return messageDict;
		}


		/// <summary>
		/// Sets this filter's properties from the PelsaVelDict configuration
		/// </summary>
		public override void SetConfig( PelsaVelDict config )
		{
			base.SetConfig( config );
			
			// The unboxing casts throw if a value is not a boxed bool. Assigning through the
			// properties calls SetDirty only for a flag that actually changes.
			IncludeSuccess = (bool) config["includeSuccess"];
			IncludeFailure = (bool) config["includeFailure"];
		}


		public override int GetTypeIndex()
		{
			// Returns the fixed type tag for this filter kind, independent of the flag values.
			return RegistrationFilterTags.kSuccessIndex;
		}

		#endregion


		
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		protected SuccessFilterConfig(SerializationInfo info, StreamingContext context)
			:					base( info, context )
		{
			// Reads the two flags under the keys GetObjectData writes; a stream lacking either key
			// throws SerializationException.
			includeSuccess = info.GetBoolean("includeSuccess");
			includeFailure = info.GetBoolean("includeFailure");
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			info.AddValue("includeSuccess", includeSuccess);
			info.AddValue("includeFailure", includeFailure);
		}

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// The explicit interface member forwards to the inherited PersistenceStatus, so reads and
		/// writes through the interface and through the class affect one value.
		/// </summary>
		PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get
			{
				return this.PersistenceStatus;
			}
			set
			{
				this.PersistenceStatus = value;
			}
		}
		#endregion
	}
}
