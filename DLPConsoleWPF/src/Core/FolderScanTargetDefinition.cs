/*
 * Expands a folder scan definition into concrete scan targets by resolving HostOrGroupName against
 * the shared network model. The name is tried first as a host group, then as a single host from
 * the all-hosts group. ShareName either selects every share of the resolved hosts (the literal
 * "All Shares") or one share per host, matched by name. Every produced target carries the same
 * scan and RelativePath. Names are compared case-insensitively under the current culture, and a
 * name that resolves to nothing yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    public class FolderScanTargetDefinition : ScanTargetDefinition
    {
        public string HostOrGroupName { set; get; }
        public string ShareName { set; get; }
        public string RelativePath { set; get; }

        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            var targets = new List<ScanTarget>();

            // Without a parent value the definition produces no targets, and callers get an empty
            // list rather than null.
            if (ParentValue == null)
            {
                return targets;
            }

            if (ShareName.Equals("All Shares", System.StringComparison.CurrentCultureIgnoreCase))
            {
                // Check if providing Host Group name
                var @group =
                    DLPNetworkModel.Instance.HostGroups.FirstOrDefault(
                        g => g.Name.Equals(HostOrGroupName, System.StringComparison.CurrentCultureIgnoreCase));

                // A group name takes precedence: the host lookup below runs only when no group has
                // this name, so a host that shares a group's name is never resolved directly.
                if (@group != null)
                {
                    @group.Hosts.ForEach(h => h.Shares.ForEach(s => targets.Add(new ScanTarget(scan, s, RelativePath))));
                }
                else
                {
                    // Check if providing Host name
                    var host =
                        DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(
                            h => h.Name.Equals(HostOrGroupName, System.StringComparison.CurrentCultureIgnoreCase));
                    if (host != null)
                    {
                        host.Shares.ForEach(s => targets.Add(new ScanTarget(scan, s, RelativePath)));
                    }
                }
                return targets;
            }


            {
                // Check if providing Host Group name
                var @group =
                    DLPNetworkModel.Instance.HostGroups.FirstOrDefault(
                        g => g.Name.Equals(HostOrGroupName, System.StringComparison.CurrentCultureIgnoreCase));

                // For a named share, each host in the group adds at most one target, from the
                // first share whose name matches, and hosts without that share are skipped
                // silently. For example, three hosts of which two have the share give two targets.
                if (@group != null)
                {
                    @group.Hosts.ForEach(
                        h =>
                            {
                                var share = h.Shares.FirstOrDefault(s => s.Name.Equals(ShareName, System.StringComparison.CurrentCultureIgnoreCase));
                                if (share != null)
                                {
                                    targets.Add(new ScanTarget(scan, share, RelativePath));
                                }
                            }
                        );
                }
                else
                {
                    // Check if providing Host name
                    var host =
                        DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(
                            h => h.Name.Equals(HostOrGroupName, System.StringComparison.CurrentCultureIgnoreCase));
                    if (host != null)
                    {
                        var share = host.Shares.FirstOrDefault(s => s.Name.Equals(ShareName, System.StringComparison.CurrentCultureIgnoreCase));
                        if (share != null)
                        {
                            targets.Add(new ScanTarget(scan, share, RelativePath));
                        }
                    }
                }
            }

            return targets;
        }
    }
}
