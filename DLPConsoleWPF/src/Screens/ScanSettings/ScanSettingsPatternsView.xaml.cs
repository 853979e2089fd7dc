using System.Windows.Controls;

namespace DLPConsoleWPF.Screens.ScanSettings
{
    /// <summary>
    /// The patterns of a scan (or, with no scan, a default selection) as the custom and system
    /// criteria trees of ScanSettingsPatternsViewModel, each pattern with its check box.
    /// </summary>
    public partial class ScanSettingsPatternsView : UserControl
    {
        public ScanSettingsPatternsView()
        {
            InitializeComponent();
        }
    }
}
