using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    // sub-class of ScanTargetDefinition - defines target for all shares for a selected host group or host
    public class AllSharesScanTargetDefinition : ScanTargetDefinition
    {
        /// <summary>
        /// Unlike the host and host-group definitions, this keeps administrative shares too.
        /// </summary>
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();

            // ParentValue is tried first as a group name, so a group and a host with the same name
            // always resolve to the group.
            HostGroup targetHostGroup =
                DLPNetworkModel.Instance.HostGroups.FirstOrDefault(g => g.Name.Equals(
                ParentValue, StringComparison.CurrentCultureIgnoreCase));

            if (targetHostGroup != null)
            {
                // iterate all shares in host
                targetHostGroup.Hosts.ForEach(h => h.Shares.ForEach(s =>
                {
                    targets.Add(new ScanTarget(scan, s));
                }));
            }
            else
            {
                // not found - look for a host by the same name in the default group
                Host targetHost =
                    DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                    ParentValue, StringComparison.CurrentCultureIgnoreCase));

                if (targetHost != null)
                {
                    // iterate all shares in host
                    targetHost.Shares.ForEach(s =>
                    {
                        targets.Add(new ScanTarget(scan, s));
                    });
                }
            }

            return targets;
        }
    }

    // sub-class of ScanTargetDefinition - defines target for shares with a given risk level for a selected 
    // host group or host
    public class RiskSharesTargetDefinition : ScanTargetDefinition
    {
        public Int64 Risk { get; set; }

        /// <summary>
        /// Same group-then-host lookup as AllSharesScanTargetDefinition, keeping only shares whose
        /// risk equals Risk exactly.
        /// </summary>
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();
            HostGroup targetHostGroup =
                DLPNetworkModel.Instance.HostGroups.FirstOrDefault(g => g.Name.Equals(
                ParentValue, StringComparison.CurrentCultureIgnoreCase));

            if (targetHostGroup != null)
            {
                // iterate all shares in host
                targetHostGroup.Hosts.ForEach(h => h.Shares.ForEach(s =>
                {
                    // Administrative shares are kept here whenever their risk matches.
                    if (s.Risk == Risk)
                        targets.Add(new ScanTarget(scan, s));
                }));
            }
            else
            {
                // not found - look for a host by the same name in the default group
                Host targetHost =
                    DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                    ParentValue, StringComparison.CurrentCultureIgnoreCase));

                if (targetHost != null)
                {
                    // iterate all shares in host
                    targetHost.Shares.ForEach(s =>
                    {
                        if (s.Risk == Risk)
                            targets.Add(new ScanTarget(scan, s));
                    });
                }
            }

            return targets;
        }
    }

    // sub-class of ScanTargetDefinition - defines target for shares of a given type (administrative or not) for a selected 
    // host group or host
    public class TypeSharesTargetDefinition : ScanTargetDefinition
    {
        public bool IsAdministrative { get; set; }

        /// <summary>
        /// Same group-then-host lookup, keeping shares whose administrative flag equals
        /// IsAdministrative, so setting it true selects only administrative shares.
        /// </summary>
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();
            HostGroup targetHostGroup =
                DLPNetworkModel.Instance.HostGroups.FirstOrDefault(g => g.Name.Equals(
                ParentValue, StringComparison.CurrentCultureIgnoreCase));

            if (targetHostGroup != null)
            {
                // iterate all shares in host
                targetHostGroup.Hosts.ForEach(h => h.Shares.ForEach(s =>
                {
                    if (s.IsAdministrative == IsAdministrative)
                        targets.Add(new ScanTarget(scan, s));
                }));
            }
            else
            {
                // not found - look for a host by the same name in the default group
                Host targetHost =
                    DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                    ParentValue, StringComparison.CurrentCultureIgnoreCase));

                if (targetHost != null)
                {
                    // iterate all shares in host
                    targetHost.Shares.ForEach(s =>
                    {
                        if (s.IsAdministrative == IsAdministrative)
                            targets.Add(new ScanTarget(scan, s));
                    });
                }
            }

            return targets;
        }
    }
    
    // sub-class of ScanTargetDefinition - defines target for a single share on a selected host
    public class ShareScanTargetDefinition : ScanTargetDefinition
    {
        /// <summary>
        /// Value is expected to be ParentValue, one separator character, then the share name.
        /// </summary>
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();

            // check for null parent
            if (ParentValue == null)
            {
                return targets;
            }

            // strip parent from share
            string relativeValue = Value.Remove(0, ParentValue.Length + 1);

            // lookup host group with the parent name
            HostGroup targetGroup =
                DLPNetworkModel.Instance.HostGroups.FirstOrDefault(g => g.Name.Equals(
                ParentValue, StringComparison.CurrentCultureIgnoreCase));

            // host group found check
            if (targetGroup != null)
            {
                // iterate all hosts, looking for the share name under each
                targetGroup.Hosts.ForEach(h =>
                {
                    Share targetShare = h.Shares.FirstOrDefault(s => s.Name.Equals(
                        relativeValue, StringComparison.CurrentCultureIgnoreCase));

                    if (targetShare != null)
                    {
                        targets.Add(new ScanTarget(scan, targetShare));
                    }
                }
                );
            }
            else
            {
                // not found - look for a host by the same name in the default group
                Host targetHost =
                    DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                    ParentValue, StringComparison.CurrentCultureIgnoreCase));

                if (targetHost != null)
                {
                    // host found , look for share by name
                    Share targetShare = targetHost.Shares.FirstOrDefault(s => s.Name.Equals(
                    relativeValue, StringComparison.CurrentCultureIgnoreCase));

                    if (targetShare != null)
                    {
                        targets.Add(new ScanTarget(scan, targetShare));
                    }

                }
            }

            return targets;
        }
    }

}
