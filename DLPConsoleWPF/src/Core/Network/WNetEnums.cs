namespace DLPConsoleWPF.Core.Network
{
    // Values of the Windows networking API (WNetOpenEnum, NETRESOURCE) for the members in use.

    public enum ResourceScope
    {
        RESOURCE_GLOBALNET = 0x00000002
    }

    public enum ResourceType
    {
        RESOURCETYPE_DISK = 0x00000001
    }

    public enum ResourceDisplayType
    {
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002
    }

    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONTAINER = 0x00000002
    }
}
