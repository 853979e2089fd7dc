/*
 * Shows a Scan held in a dependency property and reports whether that scan can be started again.
 * When the property changes, the control moves its ScanStateChanged handler from the old scan to
 * the new one and raises a change for IsStartPossible. Each later state change of the current scan
 * raises that notification again. The button click restarts the scan in Normal mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for NoDataControl.xaml
    /// </summary>
    public partial class NoDataControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;



        public NoDataControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CurrentScanProperty =
            DependencyProperty.Register("CurrentScan", typeof(Scan), typeof(NoDataControl), new UIPropertyMetadata(null, CurrentScanChanged));

        public Scan CurrentScan
        {
            get
            {
                return (Scan)GetValue(CurrentScanProperty);
            }
            set
            {
                SetValue(CurrentScanProperty, value);
            }
        }
        /// <summary>
        /// Removing the handler from the old scan stops a replaced scan from still sending state
        /// notifications to this control.
        /// </summary>
        public static void CurrentScanChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                ((Scan)args.NewValue).ScanStateChanged += ((NoDataControl)obj).NoDataControl_ScanStateChanged;
            }
            if (args.OldValue != null)
            {
                ((Scan)args.OldValue).ScanStateChanged -= ((NoDataControl)obj).NoDataControl_ScanStateChanged;
            }
            ((NoDataControl)obj).NotifyPropertyChanged("IsStartPossible");

        }


        private void NoDataControl_ScanStateChanged(Core.Scan.States state)
        {
            NotifyPropertyChanged("IsStartPossible");
        }



        /// <summary>
        /// Computed on every read with no backing field, so bindings refresh only when
        /// PropertyChanged names it.
        /// </summary>
        public bool IsStartPossible
        {
            get
            {
                if (CurrentScan == null || CurrentScan.State != Scan.States.Done) return false;
                return true;
            }
        } 
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Requires CurrentScan to be set; a null scan here throws.
            CurrentScan.Start(Scan.Modes.Normal);
        }

        #region Interface Members
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion //Interface members
    }
}
