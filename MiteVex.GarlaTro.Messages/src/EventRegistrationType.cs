/*
 * Defines an event registration type record, persisted through the base class's dirty tracking,
 * together with constant hierarchical dotted codes that group event types by source. Each property
 * setter compares the new value with the stored one and calls SetDirty only on a change, while the
 * constructors assign fields directly. Binary serialization writes every field under its own key,
 * with the event source stored as an int, and the deserializing constructor reads them back by the
 * same keys.
 */
using System;
using System.Runtime.Serialization;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{

	[Serializable]
	public class EventRegistrationType : PersistentBase, ISerializable
	{
		/// <summary>
		/// Code strings are built by joining numeric segments with this separator, and where a
		/// long[] prefix is defined it holds the same segments, e.g. kAdCode "2.1.1" and
		/// kAdCodePrefix {2, 1, 1}.
		/// </summary>
		public const string	kDot					= ".";

		public static readonly long[] kInternalCodePrefix   = new long[] { 1 };

		public const string	kInternalCode			= "1";
		public const string	kInternalCodeDotted		= kInternalCode + kDot;
		/// <summary>
		/// Two placeholders are filled by string.Format, so string.Format(kInternalCodeFormat, 3,
		/// 5) gives "1.3.5".
		/// </summary>
		public const string	kInternalCodeFormat		= kInternalCode + kDot + "{0}" + "." + "{1}";

		public static readonly long[] kAdCodePrefix         = new long[] { 2, 1, 1 };

		public const string	kAdCode					= "2" + kDot + "1" + kDot + "1";
		public const string	kAdCodeDotted			= kAdCode + kDot;
		public const string	kAdCodeFormat			= kAdCode + kDot + "{0}";

		public const string	kAdAddCode				= kAdCodeDotted + "1";
		public const long	kAdAddInstanceId		= 1;
		public const string	kAdModifyCode			= kAdCodeDotted + "2";
		public const long	kAdModifyInstanceId		= 2;
		public const string	kAdDeleteCode			= kAdCodeDotted + "3";
		public const long	kAdDeleteInstanceId		= 3;
		public const string	kAdRenameCode			= kAdCodeDotted + "4";
		public const long	kAdRenameInstanceId		= 4;

		public static readonly long[] kGpoCodePrefix        = new long[] { 2, 1, 2 };

		public const string	kGpoCode				= "2" + kDot + "1" + kDot + "2";
		public const string	kGpoCodeDotted			= kGpoCode + kDot;
		public const string kGpoCodeFormat			= kGpoCode + kDot + "{0}";

		public static readonly long[] kSecurityLogCodePrefix = new long[] { 2, 1, 3, 1 };

		/// <summary>
		/// Four segments here, so kSecurityLogCodeFormat filled with 4 and 7 yields "2.1.3.1.4.7".
		/// </summary>
		public const string	kSecurityLogCode		= "2" + kDot + "1" + kDot + "3" + kDot + "1";
		public const string	kSecurityLogCodeDotted	= kSecurityLogCode + kDot;
		public const string	kSecurityLogCodeFormat	= kSecurityLogCode + kDot + "{0}" + kDot + "{1}";

		public static readonly long[] kApplicationLogExchangeCodePrefix = new long[] { 2, 1, 5, 2 };

		public const string	kApplicationLogExchangeCode			= "2" + kDot + "1" + kDot + "5" + kDot + "2";
		public const string	kApplicationLogExchangeCodeDotted	= kApplicationLogExchangeCode + kDot;
		public const string	kApplicationLogExchangeCodeFormat	= kApplicationLogExchangeCode + kDot + "{0}" + kDot + "{1}";

		/// <summary>
		/// Written as a single literal and has no long[] prefix array; its format appends two
		/// segments, giving "4.1.{0}.{1}".
		/// </summary>
		public const string kNetAppCode							= "4.1";
		public const string kNetAppCodeDotted					= kNetAppCode + kDot;
		public const string	kNetAppSecurityLogCodeFormat		= kNetAppCode + kDot + "{0}" + kDot + "{1}";

		/// <summary>
		/// kWindowsFsCode and kExchangeCode have dotted forms but no format string or prefix array.
		/// </summary>
		public const string	kWindowsFsCode			= "2" + kDot + "1" + kDot + "4";
		public const string	kWindowsFsCodeDotted	= kWindowsFsCode + kDot;

		/// <summary>
		/// Windows file system operation codes.
		/// </summary>
		public const int								kWfsOpen			 = 1201;
		public const int								kWfsCreate			 = 1202;
		public const int								kWfsRead			 = 1203;
		public const int								kWfsWrite			 = 1204;
		public const int								kWfsClose			 = 1205;
		public const int								kWfsDelete			 = 1206;
		public const int								kWfsMove			 = 1207;

		/// <summary>
		/// The attribute, access rights, owner and audit changes form a second block starting at
		/// 1241, separate from the 1201 to 1207 block above.
		/// </summary>
		public const int								kWfsChangeAttr		 = 1241;
		public const int								kWfsChangeAccessRights = 1242;
		public const int								kWfsChangeOwner		 = 1243;
		public const int								kWfsChangeAudit		 = 1244;

		public const string	kExchangeCode			  = "2" + kDot + "1" + kDot + "5" + kDot + "1";
		public const string	kExchangeCodeDotted		  = kExchangeCode + kDot;

		/// <summary>
		/// New records start as awaiting add; the protected constructor lets derived types choose
		/// another persistence status.
		/// </summary>
		public EventRegistrationType() : base( PersistenceStatus.awaitingAdd )	{}

		protected EventRegistrationType( PersistenceStatus status ) : base( status ) {}

		/// <summary>
		/// Fields are assigned directly, so no SetDirty call happens here; the int filter arrays
		/// are cloned, so later element changes in the copy do not reach the original.
		/// </summary>
		public EventRegistrationType( EventRegistrationType original ) : base( original )
		{
			this.erTypeId				= original.erTypeId;
			this.eventSource					= original.eventSource;
			this.shortName				= original.shortName;
			this.longName				= original.longName;
			this.description			= original.description;
			this.code					= original.code;
			this.depth					= original.depth;
			this.parent					= original.parent;
			this.enabled				= original.enabled;
			this.selectable				= original.selectable;
			this.compatibility			= original.compatibility;

			if ( original.requiredFilters != null )
			{
				this.requiredFilters = (int[]) original.requiredFilters.Clone();
			}

			if ( original.optionalFilters != null )
			{
				this.optionalFilters = (int[]) original.optionalFilters.Clone();
			}


		}

		/// <summary>
		/// Unlike the copy constructor, this stores the filter arrays by reference, so the caller
		/// and this object share them.
		/// </summary>
		public EventRegistrationType( int inErTypeId, Enumerations.EventSource inEventSource, string inShortName
			, string inLongName, string inDescription, string inCode, int inDepth, int inParent
			, bool inEnabled, bool inSelectable, string inCompatibility, int[] inRequiredFilters, int[] inOptionalFilters )
			: base( PersistenceStatus.awaitingAdd )
		{
			this.erTypeId = inErTypeId;
			this.eventSource = inEventSource;
			this.shortName = inShortName;
			this.longName = inLongName;
			this.description = inDescription;
			this.code = inCode;
			this.depth = inDepth;
			this.parent = inParent;
			this.enabled = inEnabled;
			this.selectable = inSelectable;
			this.compatibility = inCompatibility;
			this.requiredFilters = inRequiredFilters;
			this.optionalFilters = inOptionalFilters;
		}

		public override int ClassSchemaRevision
		{
			get { return 2;	}
		}

		private int erTypeId;

		public int ErTypeId
		{
			get
			{
				return this.erTypeId;
			}
			set
			{
				// Assigning an equal value leaves the dirty flag untouched; every setter in this
				// class follows the same rule.
				if (this.erTypeId != value)
				{
					this.erTypeId = value;
					this.SetDirty();
				}
			}
		}

		private Enumerations.EventSource eventSource;

		public Enumerations.EventSource EventSource
		{
			get
			{
				return this.eventSource;
			}
			set
			{
				if (this.eventSource != value)
				{
					this.eventSource = value;
					this.SetDirty();
				}
			}
		}

		private string shortName = string.Empty;

		public string ShortName
		{
			get
			{
				return this.shortName;
			}
			set
			{
				// String != compares contents, so assigning an equal string from elsewhere does
				// not mark the record dirty.
				if (this.shortName != value)
				{
					this.shortName = value;
					this.SetDirty();
				}
			}
		}

		private string longName = string.Empty;

		public string LongName
		{
			get
			{
				return this.longName;
			}
			set
			{
				if (this.longName != value)
				{
					this.longName = value;
					this.SetDirty();
				}
			}
		}

		private string description = string.Empty;

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				if (this.description != value)
				{
					this.description = value;
					this.SetDirty();
				}
			}
		}

		private string code = string.Empty;

		public string Code
		{
			get
			{
				return this.code;
			}
			set
			{
				if (this.code != value)
				{
					this.code = value;
					this.SetDirty();
				}
			}
		}

		private int depth;

		public int Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				if (this.depth != value)
				{
					this.depth = value;
					this.SetDirty();
				}
			}
		}

		private int parent;

		public int Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				if (this.parent != value)
				{
					this.parent = value;
					this.SetDirty();
				}
			}
		}

		private bool enabled;

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				if (this.enabled != value)
				{
					this.enabled = value;
					this.SetDirty();
				}
			}
		}

		private bool selectable;

		public bool Selectable
		{
			get
			{
				return this.selectable;
			}
			set
			{
				if (this.selectable != value)
				{
					this.selectable = value;
					this.SetDirty();
				}
			}
		}

		private string compatibility = string.Empty;

		public string Compatibility
		{
			get
			{
				return this.compatibility;
			}
			set
			{
				if (this.compatibility != value)
				{
					this.compatibility = value;
					this.SetDirty();
				}
			}
		}

		private int[] requiredFilters;

		public int[] RequiredFilters
		{
			get { return this.requiredFilters; }
			set
			{
				// Arrays compare by reference: a new array with identical contents marks the
				// record dirty, while editing elements of the current array in place does not.
				if (this.requiredFilters != value)
				{
					this.requiredFilters = value;
					this.SetDirty();
				}
			}
		}

		private int[] optionalFilters;

		public int[] OptionalFilters
		{
			get { return this.optionalFilters; }
			set
			{
				if (this.optionalFilters != value)
				{
					this.optionalFilters = value;
					this.SetDirty();
				}
			}
		}

		#region ISerializable Members

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		protected EventRegistrationType( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			this.erTypeId				= info.GetInt32("erTypeId");
			this.shortName			= info.GetString("shortName");
			this.longName			= info.GetString("longName");
			this.description		= info.GetString("description");
			this.code				= info.GetString("code");
			this.depth				= info.GetInt32("depth");
			this.parent				= info.GetInt32("parent");
			this.enabled			= info.GetBoolean("enabled");
			this.selectable			= info.GetBoolean("selectable");
			this.compatibility		= info.GetString("compatibility");
			// A null array written by GetObjectData comes back as null, so both filter properties
			// may be null after deserialization.
			this.requiredFilters	= (int[])info.GetValue("requiredFilters", typeof(int[]));
			this.optionalFilters	= (int[])info.GetValue("optionalFilters", typeof(int[]));
			// GetObjectData stores the enum as an int, so it is cast back here; an int with no
			// named member still casts without error.
			this.eventSource				= (Enumerations.EventSource)info.GetInt32("eventSource");
		}

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context );
			info.AddValue("erTypeId",				this.erTypeId);
			info.AddValue("shortName",			this.shortName);
			info.AddValue("longName",			this.longName);
			info.AddValue("description",		this.description);
			info.AddValue("code",				this.code);
			info.AddValue("depth",				this.depth);
			info.AddValue("eventSource",				(int)this.eventSource);
			// Depth is written a second time under "level"; the deserializing constructor reads
			// only "depth".
			info.AddValue("level",				this.depth);
			info.AddValue("parent",				this.parent);
			info.AddValue("enabled",			this.enabled);
			info.AddValue("selectable",			this.selectable);
			info.AddValue("compatibility",		this.compatibility);
			info.AddValue("requiredFilters",	this.requiredFilters);
			info.AddValue("optionalFilters",	this.optionalFilters);
		}
		#endregion ISerializable Members
	}
}
