using System.Linq;
using System.Windows.Controls;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.ScansPanel
{
    /// <summary>
    /// The scan status page's Play, Pause, Stop and Rescan: a ScanControlElement on the scans
    /// list's own view model of the scan, so both show the same state.
    /// </summary>
    public partial class ScanControlPanel : UserControl
    {
        private Scan _scan;

        public ScanControlPanel()
        {
            InitializeComponent();
        }

        public Scan Scan
        {
            get { return _scan; }
            set
            {
                _scan = value;
                var scans = MasterPage.CurrentMasterPage != null ? MasterPage.CurrentMasterPage.ScansPanel.ViewModel.Scans : null;
                controlElement.ScanVM = value == null || scans == null ? null : scans.FirstOrDefault(s => s.Scan == value);
            }
        }
    }
}
