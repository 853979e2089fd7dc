/*
 * One event entry that a monitor can register for: its name, filter type, whether to register it,
 * and an owner bit mask. Owner and NonOwner are boolean views over single bits of that mask. Every
 * accessor except the ExchangeFilterType pair is marked Synchronized, which locks on the instance.
 * Setters store values without calling SetDirty, and binary serialization writes the enum fields
 * as unsigned integers.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// holds individual events onto which the monitor can register and
	/// the included/excluded state
	/// </summary>
	[Serializable()]
	public class ExchangeEventEntry: MessageBase, ISerializable
	{
		#region private data members
		private string		_eventName;
		private ExchangeFilterType	_eventType;
		private bool		_useEvent;
		private OwnerMask	_ownerMask;
		#endregion

		#region public properties
		public string EventName
		{
			// Synchronized on an instance member takes a lock on this object, so these calls
			// serialize against each other and against any lock(this).
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return(_eventName); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _eventName = value; }
		}
		public ExchangeFilterType ExchangeFilterType
		{
			get { return(_eventType); }
			set { _eventType = value; }
		}
		public bool RegisterThisEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return(_useEvent); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _useEvent = value; }
		}
		public OwnerMask OwnerMask
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return(_ownerMask); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set { _ownerMask = value; }
		}
		public bool Owner
		{
			// True only when every bit of kOwner is set; a mask of kOwner | kNonOwner makes both
			// Owner and NonOwner true.
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return((_ownerMask & OwnerMask.kOwner) == OwnerMask.kOwner); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set 
			{
				// OR sets the bit and AND with the complement clears it, so other bits are
				// preserved: clearing kOwner from kOwner | kNonOwner leaves kNonOwner.
				if (value)  		_ownerMask = (_ownerMask | OwnerMask.kOwner);
				else				_ownerMask = (_ownerMask & ~OwnerMask.kOwner);
			}
		}
		public bool NonOwner
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			get { return((_ownerMask & OwnerMask.kNonOwner) == OwnerMask.kNonOwner); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			set 
			{
				if (value)  		_ownerMask = (_ownerMask | OwnerMask.kNonOwner);
				else				_ownerMask = (_ownerMask & ~OwnerMask.kNonOwner);
			}
		}
		#endregion

		#region class constructors
		public ExchangeEventEntry():base()
		{}
		public ExchangeEventEntry(ExchangeEventEntry original)
			: base(original)
		{
			_eventName			= original._eventName;
			_eventType			= original._eventType;
			_ownerMask			= original._ownerMask;
			_useEvent			= original._useEvent;
		}
		#endregion

		#region overrides
		public override int ClassSchemaRevision {get{return(1);}}
		#endregion

		#region ISerializable Members
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected ExchangeEventEntry(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
			_eventName			= info.GetString	("eventName");
			// Written as UInt32 but read back through GetUInt16, so only enum values up to 65535
			// survive the round trip.
			_eventType			= (ExchangeFilterType)
				info.GetUInt16("eventType");
			_useEvent			= info.GetBoolean	("useThisEvent");
			_ownerMask			= (OwnerMask)
				info.GetUInt16("ownerMask");
		}
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key names here must match the ones read in the restoring constructor.
			info.AddValue("eventName",      _eventName);
			info.AddValue("eventType",      (UInt32)_eventType);
			info.AddValue("useThisEvent",   _useEvent);
			info.AddValue("ownerMask",      (UInt32)_ownerMask);
		}
		#endregion
	}
}
