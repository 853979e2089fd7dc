namespace MiteVex.Common.Messages.Enumerations {
	/// <summary>
	/// These values are positional and kNone is 0. Inserting a member in the middle renumbers every
	/// later value.
	/// </summary>
	public enum PlatformType {
		kNone,		        // no platform type specified (cannot be used in general)
		kWindows,	        // Windows NT+ machine
		kEdirLdap,	      // IDM LDAP file system
		kEdir,		        // eDirectory macine (available on multiple platforms)
		kLinux,		        // Linux machine
		kMac,		          // Max OS X machine
    kRemoteShare,     // WassAccess successor: Remote Network Share
    kNetApp,          // WassAccess successor: NetApp filer
  } // enum
} // ns
