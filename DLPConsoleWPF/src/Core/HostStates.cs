namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Reachability of a host as the share enumeration, the profiler and the scans found it.
    /// </summary>
    public enum HostStates
    {
        Undefined,
        Online,
        Offline,
        AccessDenied
    }

    /// <summary>
    /// Risk of a share, stored as its number in Share.AccessRisk and Share.Risk: 0 low, 1 medium,
    /// 2 high.
    /// </summary>
    public enum RiskSeverity
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    /// <summary>
    /// Stored in Host.ScanMode and HostGroup.ScanMode: -1 takes the mode of the group above, 0 scans
    /// the host's shares over the network from this machine, 1 runs the scanner on the host itself.
    /// </summary>
    public enum CredentialScanMode
    {
        GlobalScanMode = -1,
        SmbWin32 = 0,
        Applet = 1
    }

    /// <summary>
    /// Stored in IsDefaultScanCredentials: 1 takes the credentials from the level above.
    /// </summary>
    public enum HostGroupStateIsDefaultScanCredentials
    {
        UseOwnCredentials = 0,
        UseDefaultCredentials = 1
    }

    public delegate void OnGroupNameChanged();
}
