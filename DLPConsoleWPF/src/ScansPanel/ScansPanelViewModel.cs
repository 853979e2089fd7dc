using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.ScansPanel
{
    /// <summary>
    /// What a scan's control buttons show: Play and Rescan when idle, Pause and Stop while running,
    /// Play and Stop when paused.
    /// </summary>
    public enum ScanUIState
    {
        Idle,
        Running,
        Paused
    }

    /// <summary>
    /// The scans list: one ScanViewModel per scan of DLPScansModel, the selected one (Selected)
    /// and the one being selected or renamed (CurrentViewModel). A scan selected in the list is
    /// announced through NotifyScanSelectionChanged, which MasterPage binds as
    /// Commands.NotifyScanSelected.
    /// </summary>
    public class ScansPanelViewModel : INotifyPropertyChanged
    {
        public static RoutedCommand NotifyScanSelectionChanged = new RoutedCommand("NotifyScanSelectionChanged", typeof(ScansPanelViewModel));

        private readonly ObservableCollection<ScanViewModel> _scans = new ObservableCollection<ScanViewModel>();
        private ScanViewModel _selected;
        private ScanViewModel _currentViewModel;

        public ScansPanelViewModel()
        {
            DLPScansModel.Instance.OnScanAdded += OnScanAdded;
            ScanViewModel.ActiveScansChanged += () => NotifyPropertyChanged("IsActiveScans");
        }

        public ObservableCollection<ScanViewModel> Scans
        {
            get { return _scans; }
        }

        public ScanViewModel Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                NotifyPropertyChanged("Selected");
            }
        }

        public ScanViewModel CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                _currentViewModel = value;
                NotifyPropertyChanged("CurrentViewModel");
            }
        }

        public bool IsActiveScans
        {
            get { return GetActiveScansCount() > 0; }
        }

        public int GetActiveScansCount()
        {
            return _scans.Count(s => s.IsActive);
        }

        /// <summary>
        /// A new scan in the list only: it is stored (DLPScansModel.AddOrUpdateScan) once it has
        /// its name.
        /// </summary>
        public ScanViewModel NewScan(string name)
        {
            var scan = new Scan { Name = name };
            // The criteria the settings' scan defaults page checks for new scans.
            var defaults = Properties.Settings.Default.PatternDefaultSelectionCollection;
            foreach (var pattern in DLPPatternsModel.Instance.CustomPatterns.Concat(DLPPatternsModel.Instance.SystemPatterns))
                if (defaults != null && defaults.Contains(pattern.Id.ToString()))
                    scan.Patterns.Add(new ScanPattern(scan, pattern));
            return Add(scan);
        }

        public void OnScanAdded(Scan scan)
        {
            if (_scans.All(s => s.Scan != scan))
                Add(scan);
        }

        public void RemoveScan(ScanViewModel scanVM)
        {
            DLPScansModel.Instance.RemoveScan(scanVM.Scan);
            _scans.Remove(scanVM);
            if (_selected == scanVM)
                Selected = null;
            if (_currentViewModel == scanVM)
                CurrentViewModel = null;
        }

        private ScanViewModel Add(Scan scan)
        {
            var scanVM = new ScanViewModel(scan);
            scanVM.OnEnterEditMode = vm => CurrentViewModel = vm;
            scanVM.PropertyChanged += ScanPropertyChanged;
            _scans.Add(scanVM);
            return scanVM;
        }

        /// <summary>
        /// The scan selected in the list becomes the current one, and the main window is told
        /// (also when the selection is made in code, as "create scan for host" does).
        /// </summary>
        private void ScanPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var scanVM = (ScanViewModel)sender;
            if (e.PropertyName != "IsSelected" || !scanVM.IsSelected)
                return;
            Selected = scanVM;
            CurrentViewModel = scanVM;
            NotifyScanSelectionChanged.Execute(scanVM.Scan, MasterPage.CurrentMasterPage);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
