using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using log4net;

using MiteVex.Common.Util;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Summary description for NvEvent.
	/// </summary>
	[Serializable]
	public class NvEvent : MessageBase, ISerializable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof (NvEvent));
		public static NvEvent Create ()
		{
			NvEvent nvEvent = new NvEvent ();
			// Create seeds an empty Attributes dictionary so consumers can add attributes without
			// first checking for it.
			nvEvent.EventData.Data["Attributes"] = new PelsaVelDict ();
			return nvEvent;
		}
		public NvEvent ()
		{ }

        /// copy consturctor
        public NvEvent(NvEvent original) : base(original)
        {
            // The copy constructor assumes the original has event data; if that field is null the
            // PelsaVel copy gets null.
            this.eventData = new PelsaVel(original.eventData);
            if (original.policyIds != null)
            {
                // The array of longs is copied by value, so the two events do not share policy
                // ids; null stays null.
                this.policyIds = (long[])original.policyIds.Clone();
            }
        }


		public override int ClassSchemaRevision
		{
			get { return 2; }
		}

		private PelsaVel eventData;
        
		public PelsaVel EventData
		{
			// Only the event data is created lazily; PolicyIds may be null and callers must check
			// for it.
			get { return eventData ?? ( eventData = new PelsaVel() ); }
			set { eventData = value; }
		}

        // the list of policies the switch applies to
        // this will be an array of Form policyId
        private long[] policyIds;
        // the distinct policies this event has
        public long[] PolicyIds
        {
            get { return policyIds; }
            set { policyIds = value; }
        }

		#region serialization
		//***************************************************************
		//For Serialization
		//***************************************************************
		/// <summary> 
		/// Constructor
		/// needed for ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		protected NvEvent( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
            eventData = (PelsaVel)info.GetValue("eventData", typeof(PelsaVel));
            policyIds = (long[])info.GetValue("policyIds", typeof(long[]));
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData (info, context);
            info.AddValue("eventData", eventData);
            info.AddValue("policyIds", policyIds);
		}
		#endregion
	}
}
