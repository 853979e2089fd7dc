/*
 * Hands each new SelectedScan to both child view models, the targets one first and then the
 * patterns one, so both editors work on the same scan. A value that is not a Scan reaches them as
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The selected scan's settings: its targets (TargetsView) and patterns (PatternsView).
    /// </summary>
    public partial class ScanSettingsPanel : UserControl
    {
        public static readonly DependencyProperty SelectedScanProperty =
            DependencyProperty.Register("SelectedScan", typeof(Scan), typeof(ScanSettingsPanel),
                new UIPropertyMetadata(SelectedScanChanged));

        public ScanSettingsPanel()
        {
            InitializeComponent();
        }

        public Scan SelectedScan
        {
            get { return (Scan)GetValue(SelectedScanProperty); }
            set { SetValue(SelectedScanProperty, value); }
        }

        private static void SelectedScanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ScanSettingsPanel)d;
            panel.TargetsView.ViewModel.Scan = e.NewValue as Scan;
            panel.PatternsView.ViewModel.Scan = e.NewValue as Scan;
        }
    }
}
