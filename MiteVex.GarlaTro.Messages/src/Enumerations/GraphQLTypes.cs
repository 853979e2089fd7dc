using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.Common.Resources;
using MiteVex.Common.Util;
using System;

namespace MiteVex.GarlaTro.Messages.Enumerations {
    #region enums

    /// <summary>
    /// Enumeration of the system components available in an GarlaTro installation
    /// </summary>
    public enum AgentFeature {
        /// <summary>
        /// Zero is the value every unassigned AgentFeature field or default(AgentFeature) holds, so
        /// it has to mean "no feature". Never give a real feature the value 0.
        /// </summary>
        kNone = 0,
        /// <summary>
        /// Every member has an explicit value, so the numbers stay fixed if members are reordered.
        /// Renumbering an existing member changes what a stored or exchanged value decodes to.
        /// </summary>
        kWindowsBrowseAd = 1,
        /// <summary>
        /// These values run in sequence (1, 2, 3...) and are not powers of two, and the enum has no
        /// [Flags]. A single AgentFeature names exactly one feature; ORing two together gives
        /// another member or an undefined value.
        /// </summary>
        kWindowsBrowseFs = 2,
        /// <summary>
        /// The eDirectory browse feature sits between the two file-system browse features. Its
        /// position in the sequence comes from its value, not from any grouping by platform.
        /// </summary>
        kNovellBrowseEDir = 3,
        /// <summary>
        /// The NSS browse feature is numbered separately from kWindowsBrowseFs. Code that treats
        /// "file system browse" as one case has to test both 2 and 4.
        /// </summary>
        kNssBrowseFs = 4,
        /// <summary>
        /// Value 5 stands alone. No EventSource or ModuleType member shares this number, so do not
        /// cast between these enums and expect matching meanings.
        /// </summary>
        kMailboxBrowser = 5,
        /// <summary>
        /// The trailing comma lets a new member be added after this one without editing this line.
        /// A new feature should take the next unused number, 7.
        /// </summary>
        kNetAppBrowse = 6,

    };

	/// <summary>
	/// Enumeration of the types of notifications used between various process types of GarlaTro
	/// </summary>
    public enum AgentNotificationType {
        /// <summary>
        /// No notifcation
        /// </summary>
		kNone,

        /// <summary>
        /// Policies have changed
        /// </summary>
        kPolicies,

        /// <summary>
        /// Collections have changed
        /// </summary>
        kCollections,
        /// <summary>
        /// Effective Rights Configurations have changed
        /// </summary>
        kEffRightsConfigs,
    };

    /// <summary>
    /// Enumeration of the types of effective rights scanners
    /// </summary>
    public enum EffRightsScannerType {
        /// <summary>
        /// No scanner
        /// </summary>
        kNone = 0,

        /// <summary>
        /// Effective rights scanner for Active Directory
        /// </summary>
        kEffRightsScannerAD = 1,

        /// <summary>
        /// Effective rights scanner for the file system
        /// </summary>
        kEffRightsScannerFS = 2,
    }

    /// <summary>
    /// Source types for events received by GarlaTro.  Because there are many different types of events, each having a slightly different structure, this value allows MiteVex to parse the events correctly into the appropriate objects.
    /// </summary>
    public enum EventSource {
        /// <summary>
        /// No source specified
        /// </summary>
        [System.ComponentModel.Description("None")]
		kNone,
        
        /// <summary>
        /// Event supported from an internal source (not directly from an external source system)
        /// </summary>
        [System.ComponentModel.Description("Internal")]
		kInternal,
        
        /// <summary>
        /// Event supported from the Windows NT Security Event Log
        /// </summary>
        [System.ComponentModel.Description("WindowsSecurityEventLog")]
		kWindowsEventLog,

        /// <summary>
        /// Event supported from Windows Active Directory
        /// </summary>
        [System.ComponentModel.Description("AD")]
        kWindowsAd,
        
        /// <summary>
        /// Event supported directly from Windows NTFS (File System)
        /// </summary>
        [System.ComponentModel.Description("WindowsFS")]
		kWindowsFs,
        
        /// <summary>
        /// Event supported from the eDirectory audit.log file (non-NetWare)
        /// </summary>
        [System.ComponentModel.Description("eDirNonNetWare")]
		kEDirNonNetWare,
        
        /// <summary>
        /// Event supported from the Windows Application Event Log
        /// </summary>
        [System.ComponentModel.Description("WindowsApplicationEventLog")]
		kWindowsEventLogApplication,
        
        /// <summary>
        /// Event supported from the Windows Exchange Stores
        /// </summary>
        [System.ComponentModel.Description("ExchangeStore")]
        kExchangeStore,

        /// <summary>
        /// Event supported directly from Novell NSS (File System)
        /// </summary>
        [System.ComponentModel.Description("NssFS")]
		kNssFileSystem,

        /// <summary>
        /// Event supported from the NetApp log file.
        /// </summary>
        [System.ComponentModel.Description("NetAppSecurityEventLog")]
        kNetAppEventLog,

        /// <summary>
        /// Event supported from the Windows NvWorkstation agent.
        /// </summary>
        [System.ComponentModel.Description("Workstation Events")]
        kWorkstationEvent,
        
    };

    /// <summary>
    /// Enumberation of Exchange event types (actions)
    /// </summary>
    [Serializable]
    public enum ExchangeFilterType : UInt32 {
        /// <summary>
        /// No filter
        /// </summary>
        [System.ComponentModel.Description("None")]
        kNone                           = 0x00000000,

        /// <summary>
        /// Message create action
        /// </summary>
        [System.ComponentModel.Description("Message Create")]
        kEmailCreate                    = 0x00000001,

        /// <summary>
        /// Message modify action
        /// </summary>
        [System.ComponentModel.Description("Message Modify")]
        kEmailModify                    = 0x00000002,

        /// <summary>
        /// Message delete action
        /// </summary>
        [System.ComponentModel.Description("Message Delete")]
        kEmailDelete                    = 0x00000003,

        /// <summary>
        /// Message permanantly delete action (remove from deleted items folder)
        /// </summary>
        [System.ComponentModel.Description("Message Delete Permanently")]
        kEmailDeletePermanent           = 0x00000004,

        /// <summary>
        /// An appointment (calendar item) create action
        /// </summary>
        [System.ComponentModel.Description("Appointment Create")]
        kCalendarItemCreate             = 0x00000005,

        /// <summary>
        /// An appointment (calendar item) modify action
        /// </summary>
        [System.ComponentModel.Description("Appointment Modify")]
        kCalendarItemModify             = 0x00000006,

        /// <summary>
        /// An appointment (calendar item) delete action
        /// </summary>
        [System.ComponentModel.Description("Appointment Delete")]
        kCalendarItemDelete             = 0x00000007,

        /// <summary>
        /// An appointment (calendar item) permanantly delete action (remove from deleted items folder)
        /// </summary>
        [System.ComponentModel.Description("Appointment Delete Permanently")]
        kCalendarItemDeletePermanent    = 0x00000008,
        
        /// <summary>
        /// A task create action
        /// </summary>
        [System.ComponentModel.Description("Task Create")]
        kTaskCreate                     = 0x00000009,

        /// <summary>
        /// A task modify action
        /// </summary>
        [System.ComponentModel.Description("Task Modify")]
        kTaskModify                     = 0x0000000A,

        /// <summary>
        /// A task delete action
        /// </summary>
        [System.ComponentModel.Description("Task Delete")]
        kTaskDelete                     = 0x0000000B,

        /// <summary>
        /// A task permanantly delete action (remove from deleted items folder)
        /// </summary>
        [System.ComponentModel.Description("Task Delete Permanently")]
        kTaskDeletePermanent            = 0x0000000C,

        /// <summary>
        /// A contact create action
        /// </summary>
        [System.ComponentModel.Description("Contact Create")]
        kContactCreate                  = 0x0000000D,

        /// <summary>
        /// A contact modify action
        /// </summary>
        [System.ComponentModel.Description("Contact Modify")]
        kContactModify                  = 0x0000000E,

        /// <summary>
        /// A contact delete action
        /// </summary>
        [System.ComponentModel.Description("Contact Delete")]
        kContactDelete                  = 0x0000000F,
        
        /// <summary>
        /// A contact permanantly delete action (remove from deleted items folder)
        /// </summary>
        [System.ComponentModel.Description("Contact Delete Permanently")]
        kContactDeletePermanent         = 0x00000010,
    };

    /// <summary>
    /// A short identifier for the type of internal configuration events that are internally generated.
    /// </summary>
    public enum InternalConfigurationInstanceId {
        /// <summary>
        /// No internal instance generated.
        /// </summary>
        kNone = 0,

        /// <summary>
        /// An internal configuration event to signal that overwriting has started and what the current state is.
        /// </summary>
        kBadOverwriteConfig = 1,
    }

    /// <summary>
    /// A short identifier for the type of internal event that is generated.
    /// </summary>
    public enum InternalEventCategory : long {
        /// <summary>
        /// No internal event category generated.
        /// </summary>
        kNone = 0,

        /// <summary>
        /// An internal event category generated for a configuration event.
        /// </summary>
        kConfiguration = 1,

        /// <summary>
        /// An internal event category generated for a communication event.
        /// </summary>
        kCommunication = 2,

        /// <summary>
        /// An internal event category generated for a resource event.
        /// </summary>
        kResource = 3,

        /// <summary>
        /// An internal event category generated for a processing event.
        /// </summary>
        kProcessing = 4,

        /// <summary>
        /// An internal event category generated for a security event.
        /// </summary>
        kSecurity = 5,
    }

    /// <summary>
    /// A short identifier for the type of internal processing events that are internally generated.
    /// </summary>
    public enum InternalProcessingInstanceId {
        /// <summary>
        /// No internal instance generated.
        /// </summary>
        kNone = 0,

        /// <summary>
        /// An internal processing event used to mark the initiation of detailed debug logging.
        /// </summary>
        kStarting = 1,

        /// <summary>
        /// An internal processing event used to mark that events have been lost.
        /// </summary>
        kEventsLost = 2,
        
        /// <summary>
        /// An internal processing event used to mark that events might have been lost.
        /// </summary>
        kEventsPossiblyLost = 3,

        /// <summary>
        /// An internal processing event used to mark that a log has been cleared.
        /// </summary>
        kLogCleared = 4,

        /// <summary>
        /// An internal processing event used to mark that a log has been cleared and is stopped for processing.
        /// </summary>
        kLogClearedStopped = 5,
    }

    /// <summary>
    /// Enumeration of types of RDB schema elements supported in some policies (Dynamic Groups and Discovery)
    /// </summary>
    public enum LdapSchemaElementType {
        /// <summary>
        /// No type
        /// </summary>
        kNone,
        /// <summary>
        /// LDAP class
        /// </summary>
        kClass = 1,
        /// <summary>
        /// LDAP attribute
        /// </summary>
        kAttribute = 2,
    }

    /// <summary>
    /// The status of any type of module that is changed from Behavior 1 to Behavior 2 should be assigned an appropriate value and included in the monitor.xml file update element.
    /// </summary>
    public enum ModuleStatus {
        /// <summary>
        /// No status
        /// </summary>
        kNone,

        /// <summary>
        /// The module is not configured for monitoring.
        /// </summary>
        kNotConfigured,

        /// <summary>
        /// The module is configured but not enabled for monitoring.
        /// </summary>
        kDisabled,

        /// <summary>
        /// The module is configured and monitoring is enabled.
        /// </summary>
        kRunning,

        /// <summary>
        /// The module is configured and monitoring is enabled but the underlying source has returned an error condition.
        /// </summary>
        kError,
    };

    /// <summary>
    /// Enumeration of types of modules supported by an GarlaTro agent.
    /// </summary>
    public enum ModuleType {
        /// <summary>
        /// No type
        /// </summary>
        kNone,
		
        /// <summary>
        /// Directory services module
        /// </summary>
        kDirectory,
		
        /// <summary>
        /// Windows file system module
        /// </summary>
        kFileSystem,
		
        /// <summary>
        /// Windows Event Log based module
        /// </summary>
        kEventLog,

        /// <summary>
        /// Linux file system module
        /// </summary>
        kLinuxFileSystem,

        /// <summary>
        /// Event simulator module
        /// </summary>
		kEventSimulator,

        /// <summary>
        /// Effective Rights module
        /// </summary>
        kEffectiveRightsAD,

        /// <summary>
        /// Effective Rights module for FS
        /// </summary>
        kEffectiveRightsFS,

        /// <summary>
        /// Windows Security Event Log module
        /// </summary>
        kEventLogSecurity,

        /// <summary>
        /// Windows Application Event Log module
        /// </summary>
        kEventLogApplication,

        /// <summary>
        /// Exchange module
        /// </summary>
        kExchange,

        /// <summary>
        /// eDirectory NonNetWare module
        /// </summary>
        kLdapEdirectory,

        /// <summary>
        /// NSS module
        /// </summary>
        kNssFileSystem,

        /// <summary>
        /// NetApp module
        /// </summary>
        kNetAppEventLog,

        /// <summary>
        /// NvWorkstation module
        /// </summary>
        kWorkstationEvent
    }

    /// <summary>
    /// Mask that represents the access data and attributes that were accessed during a net app event
    /// </summary>
    [Flags]
    public enum NetAppAccessMasks : UInt32 {
        /// <summary>ReadData (or ListDirectory)</summary>
        [System.ComponentModel.Description("ReadData (or ListDirectory)")]
        kReadData = 0x00000001,

        /// <summary>WriteData (or AddFile)</summary>
        [System.ComponentModel.Description("WriteData (or AddFile)")]
        kWriteData = 0x00000002,

        /// <summary>AppendData (or AddSubdirectory or Create PipeInstance)</summary>
        [System.ComponentModel.Description("AppendData (or AddSubdirectory or Create PipeInstance)")]
        kAppendData = 0x00000004,

        /// <summary>ReadEA</summary>
        [System.ComponentModel.Description("ReadEA")]
        kReadEA = 0x00000008,
        
        /// <summary>WriteEA</summary>
        [System.ComponentModel.Description("WriteEA")]
        kWriteEA = 0x00000010,

        /// <summary>Execute/Traverse</summary>        
        [System.ComponentModel.Description("Execute/Traverse")]
        kExecuteTraverse = 0x00000020,
        
        /// <summary>DeleteChild</summary>        
        [System.ComponentModel.Description("DeleteChild")]
        kDeleteChild = 0x00000040,

        /// <summary>ReadAttributes</summary>        
        [System.ComponentModel.Description("ReadAttributes")]
        kReadAttributes = 0x00000080,
        
        /// <summary>WriteAttributes</summary>        
        [System.ComponentModel.Description("WriteAttributes")]
        kWriteAttributes = 0x00000100,
        
        /// <summary>DELETE</summary>        
        [System.ComponentModel.Description("DELETE")]
        kDELETE = 0x00010000,

        /// <summary>READ_CONTROL</summary>        
        [System.ComponentModel.Description("READ_CONTROL")]
        kREAD_CONTROL = 0x00020000,
        
        /// <summary>WRITE_DAC</summary>        
        [System.ComponentModel.Description("WRITE_DAC")]
        kWRITE_DAC = 0x00040000,
        
        /// <summary>WRITE_OWNER</summary>        
        [System.ComponentModel.Description("WRITE_OWNER")]
        kWRITE_OWNER = 0x00080000,
        
    }

    /// <summary>
    /// Event categories for NetApp filer logs.
    /// </summary>
    public enum NetAppEventCategory {
        /// <summary>
        /// Events similar to Windows security events 680, 528 and 529
        /// </summary>
        kLogonLogoff        = 0,

        /// <summary>
        /// Events similar to Windows file system events 560, 562, 563 and  567
        /// </summary>
        kFileAccess         = 1,

        /// <summary>
        /// Events similar to Windows security events 539, 543, and 612
        /// </summary>
        kPolicyChange       = 2,

        /// <summary>
        /// Events similar to Windows security events 624, 630, 632, 635, 636, and 637
        /// </summary>
        kAccountManagement  = 3
    }

    /// <summary>
    /// Event IDs for NetApp filer logs.
    /// </summary>
    public enum NetAppEventId {
        /// <summary>
        /// Generic bad password event.
        /// </summary>
        kUnknownUserBadPassword = 529,
        
        /// <summary>
        /// Time restriction event.
        /// </summary>
        kLogonTimeRestriction   = 530,
        
        /// <summary>
        /// Account disabled event.
        /// </summary>
        kAccountDisabled        = 531,

        /// <summary>
        /// Generic logon failed event.
        /// </summary>
        kLogonFailedOther       = 537,

        /// <summary>
        /// User logoff event.
        /// </summary>
        kLogoffUser             = 538,

        /// <summary>
        /// Successful logon.
        /// </summary>
        kLogonSuccess           = 540,

        /// <summary>
        /// Object open.
        /// </summary>
        kFileDirObjectOpen      = 560,
        
        /// <summary>
        /// Object open deleting.
        /// </summary>
        kFileDirObjectOpenDelete = 563,
        
        /// <summary>
        /// Selected object access.
        /// </summary>
        kFileDirObjectAccess    = 567,

        /// <summary>
        /// The audit policy changed for the system.
        /// </summary>
        kAuditPolicyChange      = 612,

        /// <summary>
        /// User account created.
        /// </summary>
        kUserCreated            = 624,

        /// <summary>
        /// User account deleted.
        /// </summary>
        kUserDeleted            = 630,

        /// <summary>
        /// Group object created.
        /// </summary>
        kGroupCreated           = 635,
        
        /// <summary>
        /// Member added to a group.
        /// </summary>
        kSecurityGroupMemberAdd         = 636,

        /// <summary>
        /// Member removed from a group.
        /// </summary>
        kSecurityGroupMemberRemoved     = 637,

        /// <summary>
        /// Group deleted.
        /// </summary>
        kGroupDeleted           = 638
    }

    /// <summary>
    /// This field signifies if the event was disposed by its owner or not.
    /// </summary>
    [Serializable]
    [Flags]
    public enum OwnerMask : UInt32 {
        /// <summary>
        /// No bits are set.
        /// </summary>
        [System.ComponentModel.Description("None")]
        kNone       = 0x00000000,

        /// <summary>
        /// Event disposal was by the owner.
        /// </summary>
        [System.ComponentModel.Description("Owner")]
        kOwner      = 0x00000001,

        /// <summary>
        /// Event disposal was not by the owner.
        /// </summary>
        [System.ComponentModel.Description("NonOwner")]
        kNonOwner   = 0x00000002
    };

    /// <summary>
    /// Possible value of the PerpetratorType element in GarlaTro Event XML, in an <see cref="IEvent"/> object
    /// </summary>
	/// <remarks>The GUID of the form {xxxx-xxxx-...} is the LDAP objectGuid value in the RDB_Object table for all objects</remarks>
    public enum PerpetratorType {
        /// <summary>
        /// No perpetrator keys or values will be present (PerpetratorType == "none")
        /// </summary>
        [System.ComponentModel.Description("none")]
        kNone,

        /// <summary>
        /// The PerpetratorName/PerpetratorId of the format of DN to User objectGUID will be present (PerpetratorType == "user")
        /// </summary>
        [System.ComponentModel.Description("user")]
        kUser,

        /// <summary>
        /// The PerpetratorName/PerpetratorId of the format of DN to Group objectGUID will be present (PerpetratorType == "group")
        /// </summary>
        [System.ComponentModel.Description("group")]
        kGroup,

        /// <summary>
        /// The PerpetratorName/PerpetratorId of the format of DN to Device objectGUID will be present (PerpetratorType == "context")
        /// </summary>
        [System.ComponentModel.Description("context")]
        kContext,

        /// <summary>
        /// The PerpetratorName/PerpetratorId of the format of DN to App Role GUID will be present (PerpetratorType == "orgRole")
        /// </summary>
        [System.ComponentModel.Description("orgRole")]
        kOrgRole,

        /// <summary>
        /// The PerpetratorName/PerpetratorId of the format of String.user to userSid will be present (PerpetratorType == "sidtype")
        /// </summary>
        [System.ComponentModel.Description("sidtype")]
        kSidType,

        /// <summary>
        /// The PerpetratorName only field will be present (PerpetratorType == "other")
        /// </summary>
        [System.ComponentModel.Description("other")]
        kOther
    }

    /// <summary>
    /// Source of policy.
    /// </summary>
    public enum PolicySource {
        /// <summary>
        /// None specified.
        /// </summary>
        kNone = 0,
        /// <summary>
        /// Policy is from Aviso monitor.
        /// </summary>
        kGarlaTro6 = 1,
    }

    /// <summary>
    /// Role(s) that the process has assumed within the MiteVex Monitor architecture.
    /// </summary>
    [Flags]
    public enum ProcessRole {
        /// <summary>
        /// Bad message, no role assumed
        /// </summary>
        kNone = 0,

        /// <summary>
        /// Process assumes role as collection master (see APX, Planning Guide)
        /// </summary>
        kMaster = 0x1,

        /// <summary>
        /// Process assumes role as agent
        /// </summary>
        kAgent = 0x2,

        /// <summary>
        /// Process assumes role as agent health agent
        /// </summary>
        kAgentHealthAgent = 0x4,

        /// <summary>
        /// Process is providing a function typically associated with a master and an agent and so the collection master is unable to dispatch some functions.
        /// </summary>
        kStandalone = 0x8,
    }

    /// <summary>
    /// Type of agent process
    /// </summary>
    public enum ProcessType {
        /// <summary>
        /// BadValue, this is always bogus
        /// </summary>
        kNone = 0,

        /// <summary>
        /// The agent process is a Windows-based agent.
        /// </summary>
        kWindowsAgent = 1,

        /// <summary>
        /// The agent process is running within the security system of a Windows server.
        /// </summary>
        kLsass = 2,

        /// <summary>
        /// The agent process is an NVCollector for Novell eDirectory on Linux (including Novell SLES using NSS disk file systems).
        /// </summary>
        kLinux = 3,
    }

    /// <summary>
    /// Enumerates the type of values used by various classes/structs to represent what to store for a particular value.
    /// </summary>
    public enum RdbValueType {
        /// <summary>
        /// Unknown or no value type
        /// </summary>
        kNone,

        /// <summary>
        /// String value type
        /// </summary>
        kString,

        /// <summary>
        /// Numeric value type
		/// </summary>
        kNumeric,

        /// <summary>
        /// Date/Time value type
        /// </summary>
        kDateTime
    }

    /// <summary>
    /// This field identifies what schedule was used for the origin time stamp.
    /// </summary>
    public enum ScheduleOrigin {
        /// <summary>
        /// UTC Date/Time - Server TimeZone adjusted.
        /// </summary>
        [System.ComponentModel.Description("Server")]
        kServer = 0,
        
        /// <summary>
        /// UTC Date/Time.
        /// </summary>
        [System.ComponentModel.Description("UTC")]
        kUtc    = 1
    }

    /// <summary>
    /// Enumeration of the types of configuration settings data type
    /// </summary>
    public enum SettingType {
        /// <summary>
        /// No type
        /// </summary>
        kNone = 0,

        /// <summary>
        /// A string value
        /// </summary>
        kString = 1,
        
        /// <summary>
        /// A encrypted string value
        /// </summary>
        kEncryptedString = 2,
        
        /// <summary>
        /// A long numeric value
        /// </summary>
        kLong = 3,
        
        /// <summary>
        /// A decimal numeric value
        /// </summary>
        kDecimal = 4,
        
        /// <summary>
        /// A DateTime value
        /// </summary>
        kDateTime = 5,
    }
    
    /// <summary>
    /// Mask that represents operations that occur on Wincos agents
    /// </summary>
    [Flags]
    public enum WfsDriverOperations : uint {
        /// <summary>Agent Operation Open</summary>
        [System.ComponentModel.Description("Open")]
        kOpenOperation              = 0x00000001,

        /// <summary>Agent Operation Create</summary>
        [System.ComponentModel.Description("Create")]
        kCreateOperation            = 0x00000002,

        /// <summary>Agent Operation Read</summary>
        [System.ComponentModel.Description("Read")]
        kReadOperation              = 0x00000004,

        /// <summary>Agent Operation Write</summary>
        [System.ComponentModel.Description("Write")]
        kWriteOperation             = 0x00000008,

        /// <summary>Agent Operation Close</summary>
        [System.ComponentModel.Description("Close")]
        kCloseOperation             = 0x00000010,

        /// <summary>Agent Operation Delete</summary>
        [System.ComponentModel.Description("Delete")]
        kDeleteOperation            = 0x00000020,

        /// <summary>Agent Operation Rename</summary>
        [System.ComponentModel.Description("Rename")]
        kRenameOperation            = 0x00000040,

        /// <summary>Agent Operation All Attribute Change</summary>
        [System.ComponentModel.Description("Property-AllAttributeChanges")]
        kAllAttributeOperation      = 0x00000080,

        /// <summary>Agent Operation All Dacl Change</summary>
        [System.ComponentModel.Description("Property-AllDACLChanges")]
        kAllDaclOperation           = 0x00000100,

        /// <summary>Agent Operation Change Ownwer</summary>
        [System.ComponentModel.Description("Property-ChangeOwner")]
        kChangeOwnerOperation       = 0x00000200,

        /// <summary>Agent Operation All Sacl Change</summary>
        [System.ComponentModel.Description("Property-AllSACLChanges")]
        kAllSaclOperation           = 0x00000400,

        /// <summary>Agent Operation Change Group</summary>
        [System.ComponentModel.Description("Property-ChangeGroup")]
        kChangeGroupOperation       = 0x00000800,

        /// <summary>Agent Operation Modify</summary>
        [System.ComponentModel.Description("Modify")]
        kModifyOperation            = 0x00001000,

        /// <summary>Agent Operation All Trustee Changes</summary>
        [System.ComponentModel.Description("Property-AllTrusteeChanges")]
        kAllTrusteesOperation       = 0x00002000,

        /// <summary>Agent Operation Security Change</summary>
        [System.ComponentModel.Description("Security")]
        kSecurityOperation          = 0x80000000
    }

    /// <summary>
    /// This field signifies the filter was for the Workstation Event.
    /// </summary>
    [Serializable]
    [Flags]
    public enum WorkstationFilterEnum : uint {
        /// <summary>
        /// No filter events.
        /// </summary>
        [System.ComponentModel.Description("None")]
        kNone = 0x0000000,

        /// <summary>
        /// Heart Beat.
        /// </summary>
        [System.ComponentModel.Description("Heart Beat")]
        kHeartBeat = 0x00000001,

        /// <summary>
        /// Lock Screen.
        /// </summary>
        [System.ComponentModel.Description("Lock")]
        kLock = 0x00000002,

        /// <summary>
        /// Unlock Screen.
        /// </summary>
        [System.ComponentModel.Description("Unlock")]
        kUnlock = 0x00000004,

        /// <summary>
        /// Log On.
        /// </summary>
        [System.ComponentModel.Description("Log On")]
        kLogOn = 0x00000008,

        /// <summary>
        /// Log Off.
        /// </summary>
        [System.ComponentModel.Description("Log Off")]
        kLogOff = 0x00000010,

        /// <summary>
        /// Screen Save Start.
        /// </summary>
        [System.ComponentModel.Description("Screen Saver Start")]
        kScreenSaverStart = 0x00000020,

        /// <summary>
        /// Screen Save Stop.
        /// </summary>
        [System.ComponentModel.Description("Screen Saver Stop")]
        kScreenSaverStop = 0x00000040,

        /// <summary>
        /// Workstation Service Started.
        /// </summary>
        [System.ComponentModel.Description("NvWorkstation Agent Start")]
        kWorkstationServiceStart = 0x00000080,

        /// <summary>
        /// Workstation Service Stopped.
        /// </summary>
        [System.ComponentModel.Description("NvWorkstation Agent Stop")]
        kWorkstationServiceStop = 0x00000100,

        /// <summary>
        /// All Flags.
        /// </summary>
        [System.ComponentModel.Description("All Flags")]
        kAll = 0xffffffff,
    }
    #endregion enums
}

namespace MiteVex.GarlaTro.Messages.Interfaces {
    #region interfaces

    /// <summary>
    /// This interface cooresponds to all of the QoS codes for authentication QoS objectification.
    /// </summary>
    public interface IRegistrationFilterConfig {
        /// <summary>
        /// Get the configuration of Subscriptions items.
        /// </summary>
        /// <returns>The configuration of the subscription items.</returns>
        PelsaVelDict GetConfig();

        /// <summary>
        /// Set the configuration of Subscriptions items.
        /// </summary>
        /// <param name="config">The data to save to the SURF file.</param>
        void SetConfig(PelsaVelDict config);

        /// <summary>
        /// Get the type of QoS object for the current object.
        /// </summary>
        /// <returns>An integer code cooresponding to the QoS type.</returns>
        int GetTypeIndex();

        /// <summary>
        /// Determines if the current subscription has been modified since the last save to the SURF file.
        /// </summary>
        bool IsModified
        {
            // Read-only through the interface, so callers can test for unsaved changes but cannot
            // clear the flag. Each implementer decides when it becomes true and when it resets,
            // presumably after SetConfig or a save.
            get;
        }

        /// <summary>
        /// Defines the persistence status of the object.
        /// </summary>
        PersistenceStatus PersistenceStatus
        {
            // The property has the same name as its type. C# resolves this by context, so inside
            // an implementer PersistenceStatus.X can mean either a member of the type or a member
            // of the property's current value.
            get;
            // The setter is public on the contract, so any holder of an IRegistrationFilterConfig
            // can change the persistence status. The interface does not tie this to IsModified;
            // the two can disagree unless an implementer keeps them in step.
            set;
        }
    }
    #endregion //interfaces
}
