/*
 * Presents the targets of the current scan as a bindable list of per-target view models. Assigning
 * CurrentScan moves the event subscriptions from the old scan to the new one and rebuilds the
 * list. A finished target or a changed target set rebuilds the list again, while a state change
 * asks views to refresh every property. Each rebuild carries over which hosts were expanded, so
 * the user's open rows survive the refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.ScanStatus
{
    class ScanStatusViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<TargetStatusViewModel> _targets;
        public ObservableCollection<TargetStatusViewModel> Targets
        {
            get { return _targets; }
            // Unlike CurrentScan, this setter raises no change notification.
            set { _targets = value; }
        }

        private Scan _currentScan;
        public Scan CurrentScan
        {
            get { return _currentScan; }
            set 
            {
                // Detaching from the previous scan first stops its events from rebuilding this
                // list after it has been replaced.
                if (_currentScan != null)
                {
                    _currentScan.OnTargetDone -= new Scan.OnTargetDoneHandler(_currentScan_OnTargetDone);
                    _currentScan.ScanStateChanged -= new Scan.ScanStateChangedHandler(_currentScan_ScanStateChanged);
                    _currentScan.ScanModeChanged -= new Scan.ScanModeChangedHandler(_currentScan_ScanModeChanged);
                    _currentScan.OnTargetsChanged -= _currentScan_OnTargetsChanged;
                }

                _currentScan = value;
                // A null scan leaves no handlers attached and clears the list, so bound views show
                // no targets.
                if (_currentScan == null)
                {
                    _targets = null;
                    NotifyPropertyChanged("Targets");
                    return;
                }

                _currentScan.OnTargetDone += new Scan.OnTargetDoneHandler(_currentScan_OnTargetDone);
                _currentScan.OnTargetsChanged += _currentScan_OnTargetsChanged;
                _currentScan.ScanStateChanged += new Scan.ScanStateChangedHandler(_currentScan_ScanStateChanged);
                _currentScan.ScanModeChanged += new Scan.ScanModeChangedHandler(_currentScan_ScanModeChanged);

                PopulateTargets(value);
            }
        }

        void _currentScan_OnTargetDone(ScanTarget target, string dbPath)
        {
            PopulateTargets(_currentScan);
        }

        void _currentScan_OnTargetsChanged()
        {
            PopulateTargets(_currentScan);
        }
        
        void _currentScan_ScanModeChanged(Scan.Modes mode)
        {
        }

        void _currentScan_ScanStateChanged(Scan.States state)
        {
            // An empty property name signals that all properties changed.
            NotifyPropertyChanged("");
        }

        private void PopulateTargets(Scan scan)
        {
            var cachedExpanded = new List<String>();

            // The expanded rows are collected before the collection is replaced. Only rows whose
            // target has a share with a host contribute their Host value, and that value is later
            // compared with each new target's Share.Host.Name.
            if (!(_targets == null || _targets.Count == 0))
            {
                var qExpanded = _targets.Where(x => x.IsExpanded);
                var expanded = qExpanded as IList<TargetStatusViewModel> ?? qExpanded.ToList();
                if (expanded.Any())
                {
                    var qCachedHosts = expanded.Where(x => x.Target != null && x.Target.Share != null && x.Target.Share.Host != null).Select(x => x.Host);
                    var cachedHosts = qCachedHosts as IList<string> ?? qCachedHosts.ToList();
                    if (cachedHosts.Any())
                    {
                        cachedExpanded.AddRange(cachedHosts);
                    }
                }
            }

            // A new collection is built rather than the old one being cleared, so views pick it up
            // only through the Targets notification. Each item also receives the collection it
            // belongs to.
            _targets = new ObservableCollection<TargetStatusViewModel>();
            foreach (var t in scan.Targets)
                _targets.Add(new TargetStatusViewModel(t, _targets) { IsExpanded = t.Share != null && t.Share.Host != null && cachedExpanded.Contains(t.Share.Host.Name) });

            NotifyPropertyChanged("Targets");
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
