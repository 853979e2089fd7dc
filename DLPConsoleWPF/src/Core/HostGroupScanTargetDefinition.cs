/*
 * Builds scan targets for the host group named by Value. It matches the name against the network
 * model's groups, ignoring case under the current culture, and makes one ScanTarget for each
 * non-administrative share on each of that group's hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    // sub-class of ScanTargetDefinition - defines target for a selected host group
    public class HostGroupScanTargetDefinition : ScanTargetDefinition
    {
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();

            // If names differ only in case, the first match wins.
            HostGroup targetGroup =
                DLPNetworkModel.Instance.HostGroups.FirstOrDefault(g => g.Name.Equals(
                Value, StringComparison.CurrentCultureIgnoreCase));

            if (targetGroup != null)
            {
                // iterate all shares in all hosts
                targetGroup.Hosts.ForEach(h => h.Shares.ForEach(s =>
                {
                    if (!s.IsAdministrative)
                        targets.Add(new ScanTarget(scan, s));
                }));
            }

            // The list is empty if no group matches.
            return targets;
        }
    }
}
