namespace MiteVex.Common.Messages.Constants {
	public class EventTableDefs {
		public const string kEventIdField = "EventID";

		// time when a net sweeper agent recorded the net event
		// have to use that phrase instead of "TimeMarked" since Sybase has
		// a pesky reserved word named "mark"...
		public const string kTimeLoggedField = "TimeLogged";
		
		// type of the logging object (e.g., "DIRECTORY")
		public const string kEventSourceTypeField = "EventSourceType";
		/// <summary>
		/// The MaxLen constants give the intended column widths for the fields listed just above
		/// each one.
		/// </summary>
		public const int kEventSourceTypeMaxLen = 64;

		// name of the logging object (e.g., "IRS")
		public const string kEventSourceNameField = "EventSourceName";
		public const int kEventSourceNameMaxLen = 64;

		// name of the malware policy instance associated with this event
		public const string kSettingNameField = "SettingName";
		public const int kSettingNameMaxLen = 128;

		// type of file system or directory operation (e.g., "MODIFIED")
		public const string kEventNameField = "EventName";
		public const int kEventNameMaxLen = 64;

		// name of file, directory, or other object
		public const string kDistinguishedNameField = "DistinguishedName";

		public const string kDnSidTypeField = "DnSidType";

		// we kids over in Windows proper have a limit of 255 chars for the
		// fully qualified object path name (e.g., "C:/Windows/0/.../filename.txt");
		// extend it a bit for safety's sake
		public const int kDistinguishedNameMaxLen = 255;

		// a string that annotates the "AttributeName" field
		public const string kClassNameField = "ClassName";
		public const int kClassNameMaxLen = 64;

		// the name of the effective user who initiated the event
		public const string kPerpetratorField = "Perpetrator";
		public const int kPerpetratorMaxLen = 128;

		// type of user information in 'PerpetratorInfo' field, probably
		// NAME or GUID (sbgeneric/Constants/SidType.cs)
		public const string kWinPerpetratorSidTypeField = "PerpetratorSidType";

		// the network host (in most cases, the fully-qualified DNS) name of the server
		public const string kOriginatingServerField = "OriginatingServer";
		public const int kOriginatingServerMaxLen = 128;

		// storage for subsequently deleted fields
		public const string kAttributeNameField = "AttributeName";
		public const int kAttributeNameMaxLen = 128;

		// storage for subsequently deleted fields
		public const string kAttributeValueField = "AttributeValue";
		public const int kAttributeValueMaxLen = 2000;

		// "True", "False", or "NotApplicable".
		public const string kSuccessField = "Success";

		public const string kErTypeIdField = "ErTypeId";

		// storage for subsequently deleted fields
		public const string kCodeField = "Code";
		public const int kCodeMaxLen = 255;
	}
}
