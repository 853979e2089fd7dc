// Stand-in for the outside Windows firewall helper (DLPScanner._3dparty.Seek.FirewallManager, over
// the NetFw COM interop), which is not to be had here and has no firewall to talk to: it adds no rule
// and says so. Compiled into DLPScanner.exe.
namespace DLPScanner._3dparty.Seek
{
    public class FirewallManager
    {
        /// <summary>Would allow the program through the firewall for a profile; here always false.</summary>
        public bool AuthorizeProgram(string title, string applicationPath, int profile)
        {
            return false;
        }
    }
}
