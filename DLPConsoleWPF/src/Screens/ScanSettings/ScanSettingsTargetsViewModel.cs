/*
 * Edits a scan's target definitions. Refresh rebuilds the pickable nodes from DLPNetworkModel and
 * copies the scan's definitions and targets into observable lists. Add, Remove and AddShares
 * change the scan's own ScanTargetDefinitions. Each change that takes effect goes through Changed,
 * which recomputes the targets, stores the scan and refreshes. The observable lists are copies, so
 * edits must go through these methods and not through the lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.ScanSettings
{
    /// <summary>
    /// The targets of a scan: what can be picked (host groups, hosts, the local machine's drives,
    /// each with its keyword, share and folder nodes), the scan's target definitions, and the
    /// targets they give (Scan.RepopulateScanTargets).
    /// </summary>
    public class ScanSettingsTargetsViewModel : INotifyPropertyChanged
    {
        private Scan _scan;
        /// <summary>
        /// Filled in this order: host groups, then every host, then the local machine's drive
        /// shares.
        /// </summary>
        private readonly ObservableCollection<TargetDefinitionViewModel> _available = new ObservableCollection<TargetDefinitionViewModel>();
        private readonly ObservableCollection<ScanTargetDefinition> _definitions = new ObservableCollection<ScanTargetDefinition>();
        private readonly ObservableCollection<ScanTarget> _targets = new ObservableCollection<ScanTarget>();

        public Scan Scan
        {
            get { return _scan; }
            set
            {
                _scan = value;
                Refresh();
            }
        }

        public ObservableCollection<TargetDefinitionViewModel> Available
        {
            get { return _available; }
        }

        public ObservableCollection<ScanTargetDefinition> Definitions
        {
            get { return _definitions; }
        }

        public ObservableCollection<ScanTarget> Targets
        {
            get { return _targets; }
        }

        /// <summary>
        /// Reads the hosts and the scan's definitions and targets again.
        /// </summary>
        public void Refresh()
        {
            _available.Clear();
            var model = DLPNetworkModel.Instance;
            foreach (var group in model.HostGroups)
                _available.Add(new HostGroupTargetDefinitionViewModel(group));
            foreach (var host in model.AllHostsGroup.Hosts)
                _available.Add(new HostTargetDefinitionViewModel(host));
            // The local machine is found by name, matching the machine name or "localhost" without
            // regard to case. The first match wins.
            var local = model.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name.Equals(Environment.MachineName, StringComparison.CurrentCultureIgnoreCase)
                                                                   || h.Name.Equals("localhost", StringComparison.CurrentCultureIgnoreCase));
            if (local != null)
            {
                // A drive share is a two-character name ending in '$', such as "C$". A longer name
                // like "ADMIN$" fails the length test.
                foreach (var drive in local.Shares.Where(s => s.Name.Length == 2 && s.Name[1] == '$'))
                    _available.Add(new LocalDriveTargetDefinitionViewModel(drive));
            }

            _definitions.Clear();
            _targets.Clear();
            if (_scan != null)
            {
                _scan.ScanTargetDefinitions.ForEach(_definitions.Add);
                _scan.Targets.ForEach(_targets.Add);
            }
            // Only Scan is notified; the observable lists announce their own changes.
            NotifyPropertyChanged("Scan");
        }

        /// <summary>
        /// Adds the node's definition to the scan, unless the scan has one of its kind and value.
        /// </summary>
        public void Add(TargetDefinitionViewModel node)
        {
            if (_scan == null || node == null || node.Definition == null)
                return;
            var definition = node.Definition;
            // Duplicate test: the same definition type and a Value equal by ==. The same value
            // under another type is still added.
            if (_scan.ScanTargetDefinitions.Any(d => d.GetType() == definition.GetType() && d.Value == definition.Value))
                return;
            _scan.ScanTargetDefinitions.Add(definition);
            Changed();
        }

        public void Remove(ScanTargetDefinition definition)
        {
            // A definition that is not in the scan makes Remove return false, which skips the
            // store and the refresh.
            if (_scan == null || !_scan.ScanTargetDefinitions.Remove(definition))
                return;
            Changed();
        }

        /// <summary>
        /// The shares picked in AddTargetDialog, by their UNC paths.
        /// </summary>
        public void AddShares(IEnumerable<string> uncPaths)
        {
            // All known shares are gathered once, before any path is matched.
            var shares = DLPNetworkModel.Instance.AllHostsGroup.Hosts.SelectMany(h => h.Shares).ToList();
            foreach (var path in uncPaths)
            {
                // UNC paths match without regard to case. A path with no known share is ignored
                // without notice.
                var share = shares.FirstOrDefault(s => string.Equals(s.UncPath, path, StringComparison.CurrentCultureIgnoreCase));
                if (share != null)
                    Add(new ShareTargetDefinitionViewModel(new HostTargetDefinitionViewModel(share.Host), share));
            }
        }

        private void Changed()
        {
            // Order matters: the targets are recomputed from the definitions before the scan is
            // stored, and Refresh then copies the new lists.
            _scan.RepopulateScanTargets();
            DLPScansModel.Instance.UpdateScan(_scan);
            Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
