/*
 * Holds a registration filter whose only state of its own is an unsigned 32-bit filter mask,
 * carried by the copy constructor, by the configuration dictionary under "filterMask", and by
 * serialization under the same name.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Workstation Filter Config.
	/// </summary>
	[Serializable]
	public class WorkstationFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
	{
		#region Private Fields
		private uint _filterMask;
		#endregion 

		#region Constructors
		public WorkstationFilterConfig()
		{	
		}

		public WorkstationFilterConfig(WorkstationFilterConfig orig)
		{
			_filterMask = orig._filterMask;
		}
		#endregion

		#region Public Properties
		public uint FilterMask
		{
			get { return _filterMask; }
			set
			{
				if(this._filterMask != value)
				{
					this._filterMask = value;
					this.SetDirty();
				}
			}
		}
		#endregion

		#region implementation helper methods
		public override int GetTypeIndex()
		{
			return 23;
		}
		#endregion

		#region Schema class versioning

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#endregion Schema class versioning

		#region configuration
		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict dictionary = base.GetConfig();
			// The mask goes in boxed as a uint, which is the exact type the (uint) cast in
			// SetConfig needs to unbox it.
			dictionary["filterMask"] = this._filterMask;
			return dictionary;
		}

		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig(config);
			try
			{
				// Assigns the field rather than FilterMask, so SetDirty is not called; any
				// exception from the lookup or the cast is swallowed and the mask keeps its
				// previous value.
				this._filterMask = (uint)config["filterMask"];
			}
			catch{}
		}
		#endregion


		#region Deserializing constructors

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected WorkstationFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the value GetObjectData stores under "filterMask".
			this._filterMask = info.GetUInt32("filterMask");
		}

		#endregion Deserializing constructors

		#region ISerializable Members

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context); // Serialize base-class fields
			info.AddValue("filterMask", this._filterMask);
		}
		#endregion

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Explicit interface member that forwards to the inherited PersistenceStatus, so both
		/// views share one value.
		/// </summary>
		MiteVex.Common.Messages.Enumerations.PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get { return PersistenceStatus; }
			set { PersistenceStatus = value; }
		}

		#endregion
	}
}
