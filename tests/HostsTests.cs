/*
 * Checks rules from the hosts side: RangeFinder's count and listing of an IPv4 range,
 * SecurityRiskCalculation's rating of a share from its share and folder descriptors, MergedACE's
 * merging of access entries, and IpScanner's SMB port probe. Acl turns tuples of SID, rights and
 * allow or deny into a descriptor. Rate fixes everything else, so each risk assert varies only the
 * descriptors.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using DLPCommon;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.EffectiveRights;
using DLPConsoleWPF.Dialogs;
using Xunit;
using ShareType = DLP.Network.ShareEnumerator.ShareType;

namespace DLP.Tests
{
    /// <summary>
    /// The rules under the console's hosts side that load without WPF: the IP range of the
    /// import dialog, the share risk rating, and the SMB port probe.
    /// </summary>
    public class HostsTests
    {
        [Fact]
        public void RangeFinderCountsAndListsARangeAcrossAnOctetAndRefusesABadOne()
        {
            // The range is inclusive and in order: last octet 254 and 255, then 0 to 2 once the
            // third octet steps up, five addresses in all; a range of one address counts 1.
            var finder = new RangeFinder();
            var from = IPAddress.Parse("10.0.0.254");
            var to = IPAddress.Parse("10.0.1.2");
            Assert.Equal(5u, finder.CountIPRange(from, to));
            Assert.Equal(new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1", "10.0.1.2" },
                finder.GetIPRangeAddr(from, to).Select(a => a.ToString()));
            Assert.Equal(1u, finder.CountIPRange(to, to));

            // A reversed range counts zero and lists nothing, and an IPv6 start is answered with
            // zero rather than an error.
            Assert.Equal(0u, finder.CountIPRange(to, from));
            Assert.Empty(finder.GetIPRangeAddr(to, from));
            Assert.Equal(0u, finder.CountIPRange(IPAddress.IPv6Loopback, to));
        }

        private const string Everyone = "S-1-1-0", Users = "S-1-5-32-545", Admins = "S-1-5-32-544";

        /// <summary>
        /// Each tuple becomes one access rule of a new descriptor, so a test states a whole ACL in
        /// one call.
        /// </summary>
        private static FileSecurity Acl(params (string sid, FileSystemRights rights, AccessControlType type)[] rules)
        {
            var sd = new FileSecurity();
            foreach (var r in rules)
                sd.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(r.sid), r.rights, r.type));
            return sd;
        }

        /// <summary>
        /// Both descriptors are passed with their flags set to true; the last assert shows that a
        /// false flag beside the share gives Low.
        /// </summary>
        private static RiskSeverity Rate(FileSecurity share, FileSecurity folder, ShareType type = ShareType.Disk)
        {
            return SecurityRiskCalculation.CalculateSecurityRisk("s", share, true, folder, true, type);
        }

        [Fact]
        public void ShareRiskIsHighForEveryoneReadingOnBothSidesMediumForUsersAndLowWhenDeniedOrAdministrative()
        {
            var everyoneFull = Acl((Everyone, FileSystemRights.FullControl, AccessControlType.Allow));
            var everyoneRead = Acl((Everyone, FileSystemRights.Read, AccessControlType.Allow));
            var usersRead = Acl((Users, FileSystemRights.Read, AccessControlType.Allow),
                                (Admins, FileSystemRights.FullControl, AccessControlType.Allow));
            var everyoneDenied = Acl((Everyone, FileSystemRights.ReadData, AccessControlType.Deny),
                                     (Everyone, FileSystemRights.Read, AccessControlType.Allow));
            var adminsOnly = Acl((Admins, FileSystemRights.FullControl, AccessControlType.Allow));
            var domainUsersRead = Acl(("S-1-5-21-1-2-3-545", FileSystemRights.Read, AccessControlType.Allow));

            Assert.Equal(RiskSeverity.High, Rate(everyoneFull, everyoneRead));
            // Users read the folder and inherit the share's Everyone grant: medium.
            Assert.Equal(RiskSeverity.Medium, Rate(everyoneFull, usersRead));
            // A Deny of ReadData for Everyone outweighs the Allow of Read beside it, and a folder
            // only administrators can open also rates Low.
            Assert.Equal(RiskSeverity.Low, Rate(everyoneFull, everyoneDenied));
            Assert.Equal(RiskSeverity.Low, Rate(everyoneFull, adminsOnly));
            // Read granted on both sides to a SID other than the three constants rates Medium.
            Assert.Equal(RiskSeverity.Medium, Rate(domainUsersRead, domainUsersRead));
            // One side alone decides when the other has no descriptor; none at all is unprotected.
            Assert.Equal(RiskSeverity.High, Rate(null, everyoneRead));
            Assert.Equal(RiskSeverity.Medium, Rate(usersRead, null));
            Assert.Equal(RiskSeverity.High, Rate(null, null));
            // A Special share rates Low even with no descriptors, and so does a share whose flag
            // is false.
            Assert.Equal(RiskSeverity.Low, Rate(null, null, ShareType.Special));
            Assert.Equal(RiskSeverity.Low, SecurityRiskCalculation.CalculateSecurityRisk("s", everyoneFull, false, everyoneRead, true, ShareType.Disk));
        }

        [Fact]
        public void MergedAceKeepsTheFirstRuleOfARightAndSharesGrantOnlyWhatBothSidesGrant()
        {
            // ACE_Type true makes this a deny of ReadData only; allowAll sets mask slots 1 to 13
            // and leaves slot 0 unset.
            var deny = new ACE { ACE_Type = true, ACE_Mask_ListFolder_ReadData = true };
            var allowAll = new ACE();
            for (int i = 1; i < 14; i++) allowAll.ACE_Mask[i] = true;

            var merged = new MergedACE();
            // The deny is applied first, so ReadData stays false although allowAll grants it,
            // while ReadAttributes, which only allowAll grants, becomes true.
            merged.Apply(deny);
            merged.Apply(allowAll);
            Assert.False(merged.ACE_Mask_ListFolder_ReadData);
            Assert.True(merged.ACE_Mask_ReadAttributes);
            // Mixing allow and deny gives AceType Merged, and FullControl stays null rather than
            // false.
            Assert.Equal(MergedACE.AceTypeEnum.Merged, merged.AceType);
            Assert.Null(merged.ACE_Mask_FullControl);

            var full = MergedACE.CalculateEffectiveRights(new System.Collections.Generic.List<ACE> { allowAll });
            Assert.True(full.ACE_Mask_FullControl);

            // A share keeps a right only where it also grants it: ReadData stays true,
            // ReadAttributes turns false, and rights the share leaves null, such as Delete and
            // FullControl, become null.
            var share = new MergedACE { ACE_Mask_ListFolder_ReadData = true, ACE_Mask_ReadAttributes = false };
            full.MergeWithShare(share);
            Assert.True(full.ACE_Mask_ListFolder_ReadData);
            Assert.False(full.ACE_Mask_ReadAttributes);
            Assert.Null(full.ACE_Mask_Delete);
            Assert.Null(full.ACE_Mask_FullControl);
        }

        [Fact]
        public void IpScannerReportsAnSmbPortOpenOnlyWhileSomethingListens()
        {
            // The open case needs a listener on the SMB port itself; if binding fails, listener
            // stays null and only the closed probe runs.
            TcpListener listener = null;
            try
            {
                listener = new TcpListener(IPAddress.Loopback, 445);
                listener.Start();
            }
            catch (SocketException)
            {
                // Port 445 needs root here; only the closed case can be checked.
                listener = null;
            }
            if (listener != null)
            {
                IpScanner first = null;
                // The found callback receives the scanner that saw the port open, which
                // Assert.Same checks.
                var open = new IpScanner("127.0.0.1", s => first = s, null);
                open.Start(5000);
                Assert.True(open.Wait());
                Assert.Same(open, first);
                open.Stop();
                listener.Stop();
            }

            var closed = new IpScanner(IPAddress.Loopback, null, null);
            closed.Start(5000);
            Assert.False(closed.Wait());
            closed.Stop();
        }
    }
}
