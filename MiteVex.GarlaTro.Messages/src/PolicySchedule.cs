using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;
using MiteVex.Common.Exceptions;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Holds a weekly schedule of time windows.
	/// </summary>
	[Serializable]
	public class PolicySchedule : PersistentBase
	{
		//########################################################################################
		//#                                 Static Fields                                        #
		//########################################################################################

		private static readonly ILog log = LogManager.GetLogger(typeof(PolicySchedule));

		//########################################################################################
		//#                                 Constants                                            #
		//########################################################################################

		private const short kMinutesPerHour		= 60;
		/// <summary>
		/// Offsets count minutes from the start of the week, Sunday 00:00, up to 10080; that fits
		/// in a short.
		/// </summary>
		private const short kMinutesPerDay		= 1440;
		private const short kMinutesPerWeek		= 10080;

		//########################################################################################
		//#                                 Private Fields                                       #
		//########################################################################################

		private ScheduleOrigin			scheduleOrigin;
		private bool					enabled;
		/// <summary>
		/// Items are PolicyScheduleEntry values; the copy constructor and isValidInternal cast
		/// every item to that type.
		/// </summary>
		private ArrayList				entries;

		//########################################################################################
		//#                             Schema versioning                                        #
		//########################################################################################
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		//########################################################################################
		//#                         Public Properties (Accessors)                                #
		//########################################################################################
		/// <summary>
		/// Gets or sets the schedule origin.
		/// </summary>
		public ScheduleOrigin ScheduleOrigin
		{
			get { return scheduleOrigin;}
			set
			{
				if(this.scheduleOrigin != value)
				{
					this.scheduleOrigin = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets the enabled flag.
		/// </summary>
		public bool Enabled
		{
			get { return enabled;}
			set
			{
				if(this.enabled != value)
				{
					this.enabled = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets the list of schedule entires.
		/// </summary>
		public ArrayList Entries
		{
			get 
			{ 
				if (this.entries == null)
				{
					this.entries		= new ArrayList();
				}
				return entries;
			}
			set 
			{ 
				// Can be set to null; the getter then replaces it with an empty list.
				this.entries			= value;
			}
		}

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PolicySchedule() : base()
		{
			entries						= new ArrayList();
			// Create a single default entry that covers the whole week.
			PolicyScheduleEntry defScheduleEntry = new PolicyScheduleEntry(0, 7*kMinutesPerDay);
			entries.Add(defScheduleEntry);
		}
		
		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="original"></param>
		public PolicySchedule(PolicySchedule original) : base(original)
		{
			this.scheduleOrigin		= original.scheduleOrigin;
			this.enabled			= original.enabled;
			// Each entry is copied so the two schedules do not share entries.
			this.entries			= new ArrayList(original.Entries.Count);
			foreach(object obj in original.Entries)
			{
				PolicyScheduleEntry cloned = new PolicyScheduleEntry((PolicyScheduleEntry)obj);
				entries.Add(cloned);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="origin">The Origin of the schedule, either 
		/// kServer, kUtc.</param>
		public PolicySchedule(ScheduleOrigin origin)
		{
			// Entries stays null here; the Entries getter creates an empty list, which matches no
			// time.
			this.scheduleOrigin = origin;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="status">Persistence status.</param>
		public PolicySchedule(MiteVex.Common.Messages.Enumerations.PersistenceStatus status) : base(status)
		{
		}	

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="origin"> The Origin of the schedule, either 
		/// kServer, kUtc </param>
		/// <param name="status">Persistence status.</param>
		public PolicySchedule(ScheduleOrigin origin, MiteVex.Common.Messages.Enumerations.PersistenceStatus status) : base(status)
		{
			this.scheduleOrigin = origin;
		}

		#endregion

		#region public method

		/// <summary>
		/// Determins if the suppled DateTime is a valid server time that falls within the schedule.
		/// </summary>
		/// <param name="dateTime">The local DateTime to validate agense the schedule.</param>
		/// <returns>true if the suppled DateTime is a valid server time that falls within the schedule, 
		/// false if it is outside the schedule.</returns>
		public bool IsValidServer(DateTime dateTime)
		{
			bool result = false;
			// A disabled schedule accepts every time and does not check DateTimeKind.
			if (this.enabled)
			{
				// The value must be local; passing UTC or Unspecified throws.
				if (dateTime.Kind != DateTimeKind.Local)
				{
					throw new NvException("not a local DateTime", PelsaVelError.kOutOfBounds);
				}
				// Reading Entries creates the list if missing, so this test is always false.
				if (this.Entries == null)
				{
					result = false;
				}
				else if(this.ScheduleOrigin == ScheduleOrigin.kServer)
				{
					result = isValidInternal(dateTime);
				}
				else if(this.ScheduleOrigin == ScheduleOrigin.kUtc)
				{
					// For a UTC schedule the local time is converted and checked by IsValidUtc,
					// which then matches it directly.
					TimeZone tz = TimeZone.CurrentTimeZone;
					DateTime t = tz.ToUniversalTime(dateTime);
					result = this.IsValidUtc(t);
				}
				else
				{
					// An unknown origin is logged and the time is treated as outside the schedule.
					log.WarnFormat("IsValidServer(): bad ScheduleOrigin {0}", (int)this.ScheduleOrigin);
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Determins if the suppled DateTime is a valid UTC time that falls within the schedule.
		/// </summary>
		/// <param name="dateTime">The UTC DateTime to validate agense the schedule.</param>
		/// <returns>true if the suppled DateTime is a valid UTC time that falls within the schedule, 
		/// false if it is outside the schedule.</returns>
		public bool IsValidUtc(DateTime dateTime)
		{
			bool result = false;
			if (this.enabled)
			{
				if (dateTime.Kind != DateTimeKind.Utc)
				{
					throw new NvException("not a UTC DateTime", PelsaVelError.kOutOfBounds);
				}
				if (this.Entries == null)
				{
					result = false;
				}
				else if (this.ScheduleOrigin == ScheduleOrigin.kUtc)
				{
					result = isValidInternal(dateTime);
				}
				else if(this.ScheduleOrigin == ScheduleOrigin.kServer) 
				{
					// Mirrors IsValidServer: a server-time schedule converts UTC to local time and
					// checks that.
					TimeZone tz = TimeZone.CurrentTimeZone;
					DateTime t = tz.ToLocalTime(dateTime);
					result = this.IsValidServer(t);
				}
				else
				{
					log.WarnFormat("IsValidServer(): bad ScheduleOrigin {0}", (int)this.ScheduleOrigin);
				}
			}
			else
			{
				result = true;
			}
			return result;
		}
		#endregion



		/// <summary>
		/// Maps a DateTime to a valid week offset.
		/// </summary>
		/// <param name="dateTime">The local date/time.</param>
		/// <returns>The week offset.</returns>
		public static short ToStartWeekOffset(DateTime dateTime)
		{
			// Example: Monday (1) 10:30 gives 1*1440 + 10*60 + 30 = 2070. Seconds are dropped.
			short result = (short)((short)dateTime.DayOfWeek * kMinutesPerDay + dateTime.Hour * kMinutesPerHour + dateTime.Minute);
			return result;
		}
		
		/// <summary>
		/// Converts the local DateTime into a valid week offset but rounds to 1 less tick
		/// </summary>
		/// <param name="dateTime">A date/time value.</param>
		/// <returns>the week offset + 1.</returns>
		public static short ToEndWeekOffset(DateTime dateTime)
		{
			// Stepping back one tick and adding one minute rounds up to the next whole minute. At
			// 10:30:00 the end is 630 minutes into the day; at 10:30:15 it is 631.
			DateTime temp = dateTime.AddTicks(-1);
			TimeSpan tp = temp.TimeOfDay;
			short t = (short)(tp.Hours * kMinutesPerHour + tp.Minutes);
			t++;
			return (short)((short)dateTime.DayOfWeek * kMinutesPerDay + t);
		}


		#region implementation helper methods

		private bool isValidInternal(DateTime dateTime)
		{
			bool result = false;
			
			// get day and time from dateTime object.
			short start = ToStartWeekOffset(dateTime);
			// The minute [start, end] that holds dateTime, e.g. 10:30:15 on Monday gives 2070 to
			// 2071.
			short end = ToEndWeekOffset(dateTime);

			if (this.Entries != null)
			{
				foreach(PolicyScheduleEntry entry in this.Entries)
				{
					// An entry matches only if it fully contains that minute; a window touching
					// only its start or end does not count.
					if (entry.StartTime <= start && end <= entry.EndTime)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}
		#endregion implementation helper methods

		#region Deserializing constructors

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected PolicySchedule(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.scheduleOrigin		= (ScheduleOrigin)	info.GetValue("scheduleOrigin", typeof(ScheduleOrigin));
			this.enabled			= info.GetBoolean("enabled");
			// Entries are read as stored. A null list comes back null, and the getter replaces it
			// with an empty one.
			this.entries			= (ArrayList)		 info.GetValue("entries", typeof(ArrayList));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);				// Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue("scheduleOrigin", this.scheduleOrigin);
			info.AddValue("enabled", this.enabled);
			info.AddValue("entries", this.entries);
		}
		#endregion Deserializing constructors
	}
}
