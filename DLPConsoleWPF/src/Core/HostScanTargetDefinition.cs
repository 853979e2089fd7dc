/*
 * Builds scan targets for the single host named by Value, looked up case-insensitively in the
 * network model's all-hosts group. Each of its non-administrative shares becomes one ScanTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    // sub-class of ScanTargetDefinition - defines target for a selected host
    public class HostScanTargetDefinition : ScanTargetDefinition
    {
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();

            Host targetHost = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                Value, StringComparison.CurrentCultureIgnoreCase));

            if (targetHost != null)
            {
                // iterate all shares in host
                targetHost.Shares.ForEach(s =>
                {
                    if (!s.IsAdministrative)
                        targets.Add(new ScanTarget(scan, s));
                });
            }

            // The list is empty if no host matches or the host has only administrative shares.
            return targets;
        }
    }
}
