using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Exceptions;
using log4net;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// A Policy Schedule Entry object.
	/// </summary>
	[Serializable]
	public class PolicyScheduleEntry : MiteVex.Common.Messages.MessageBase, ISerializable
	{
		#region Private variables

		/// <summary>
		/// 7 days * 24 hours * 60 minutes = 10080. Times count minutes from the start of the week.
		/// </summary>
		private const short kMinutesPerWeek = 10080;

		private long policyId;
		private short startTime;
		private short endTime;

		private static readonly ILog log = LogManager.GetLogger(typeof(PolicyScheduleEntry));
		#endregion // end Private variables

		/// <summary>
		/// Kept private, so outside code builds entries through the validating constructor or the
		/// copy constructor.
		/// </summary>
		private PolicyScheduleEntry()
		{
		}

		/// <summary>
		/// Construct, replicating the supplied object.
		/// </summary>
		/// <param name="original">The PolicyScheduleEntry object to copy from.</param>
		public PolicyScheduleEntry(PolicyScheduleEntry original)
			: base(original)
		{
			this.policyId = original.policyId;
			this.startTime = original.startTime;
			this.endTime = original.endTime;
		}

        /// <summary>
        /// Constructs a policy schedule entry
        /// </summary>
        /// <param name="startTime">Minute of the week for the start time</param>
        /// <param name="endTime">Minute of the week for the end time</param>
		public PolicyScheduleEntry(short startTime, short endTime)
		{
            // The start must lie in 0..10079, and the end in 1..10080 and strictly after the
            // start. An entry therefore stays inside one week and lasts at least one minute; for
            // example, 0..10080 covers the whole week. A window that runs past the end of the week
            // has to be split into two entries. All three failures use code 10002.
            if (startTime < 0 || startTime >= kMinutesPerWeek)
			{
				throw new NvException("invalid startTime", 10002);
            }
            if (endTime <= 0 || endTime > kMinutesPerWeek)
            {
                throw new NvException("invalid endTime", 10002);
            }
            if (endTime <= startTime)
            {
                throw new NvException("endTime must be greater than start time", 10002);
            }

			// policyId is left at 0 here and is set afterwards through PolicyId.
			this.startTime = startTime;
			this.endTime = endTime;
		}

		/// <summary>
		/// Class schema version (for serialization support).
		/// </summary>
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

        /// <summary>
        /// The ID of the policy this PolicyScheduleEntry belongs to.
        /// </summary>
        public long PolicyId
        {
            get { return policyId; }
            set { policyId = value; }
        }

        /// <summary>
        /// Minute of the week for the start time.
        /// </summary>
        public short StartTime
        {
            // Neither this setter nor EndTime repeats the constructor's range checks. Values set
            // here or read from a stream are taken as they are.
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Minute of the week for the end time.
        /// </summary>
        public short EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }


        /// <summary>
		/// A "special" constructor used only to deserialize this class out of a binary stream.
		/// </summary>
        /// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		// ReSharper disable UnusedMember.Local
		// ReSharper disable UnusedParameter.Local
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected PolicyScheduleEntry(SerializationInfo info, StreamingContext context)
			: base(info, context)
        {
            // The names must match those written in GetObjectData.
            this.policyId = info.GetInt64("policyId");
            this.startTime = info.GetInt16("startTime");
            this.endTime = info.GetInt16("endTime");
		}
		// ReSharper restore UnusedMember.Local
		// ReSharper restore UnusedParameter.Local

		/// <summary>
		/// Called during serialization of this class out to a binary stream.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("policyId", this.policyId);
			info.AddValue("startTime", this.startTime);
			info.AddValue("endTime", this.endTime);
		}
	}
}
