using System;
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    // sub-class of ScanTargetDefinition - defines target for scanning the local drive on the host LOCALHOST
    public class LocalDriveScanTargetDefinition : ScanTargetDefinition
    {
        /// <summary>
        /// ParentValue names the local host entry, and Value names a drive.
        /// </summary>
        public override List<ScanTarget> ToScanTargets(Scan scan)
        {
            List<ScanTarget> targets = new List<ScanTarget>();

            //find localhost machine ....
            Host targetHost = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(
                ParentValue, StringComparison.CurrentCultureIgnoreCase));

            if (targetHost != null)
            {
                // look for share by name
                string shareName = Value.Replace(":", "$");
                Share target = targetHost.Shares.FirstOrDefault(s => s.Name.Equals(
                    shareName, StringComparison.CurrentCultureIgnoreCase));

                // A drive with no matching share on that host yields an empty list.
                if (target != null)
                {
                    targets.Add(new ScanTarget(scan, target));
                }
            }

            return targets;
        }
    }
}
