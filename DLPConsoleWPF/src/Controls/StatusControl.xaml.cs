/*
 * A WPF status panel that holds a scan's ScanState and turns it into Visibility properties for the
 * XAML to bind to. Setting CurrentState raises change notifications for the state and each derived
 * property, then checks on the UI thread for a Running-to-Finished transition. On that transition
 * it shows a Yes/No dialog, but only if the control is visible, Finished has a subscriber,
 * ToRaseFinished is true and ShowScanFinishedDialog is set. Finished is raised only on Yes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Dialogs;
using System.ComponentModel;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for StatusControl.xaml
    /// </summary>
    public partial class StatusControl : UserControl, INotifyPropertyChanged
    {
        private ScanState _currentState = ScanState.NoStart;
        public bool ShowScanFinishedDialog { get; set; }

        public ScanState CurrentState
        {
            get { return _currentState; }
            set
            {
                // The previous state is captured before it is overwritten, so the lambda can tell
                // a real Running-to-Finished change from assigning Finished twice or from another
                // state.
                ScanState tempstate = _currentState;
                _currentState = value;
                NotifyPropertyChanged("CurrentState");
                NotifyPropertyChanged("IsRunning");
                NotifyPropertyChanged("RunningVisibility");
                NotifyPropertyChanged("FinishedVisibility");
                NotifyPropertyChanged("ControlVisibility");
                NotifyPropertyChanged("StoppedByUser");
                // Dispatcher.Invoke runs the check synchronously on the UI thread, where
                // IsVisible, the dependency property and the modal dialog must be used, so the
                // setter blocks until the dialog closes.
                Dispatcher.Invoke(new Action<ScanState>(v =>
                {
                    if(v == ScanState.Finished &&
                       tempstate == ScanState.Running &&
                       Finished != null &&
                       IsVisible &&
                       ToRaseFinished)
                    {
                        if(!ShowScanFinishedDialog) return;
                        
                        var result = new MessageDialog
                                         {
                                             Title = "Scan Finished",
                                             Owner = (Window) MasterPage.CurrentMasterPage,
                                             Prompt = "Do you want to see results?",
                                             Kind = MessageDialog.DialogKind.dkYesNo
                                         }.ShowDialog();
                        // GetValueOrDefault gives false for a null result, so only an explicit Yes
                        // raises Finished.
                        if(result.GetValueOrDefault() && result.HasValue)
                        {
                            InvokeFinished();
                        }
                    }
                   
                }),value);
            }
        }

        private void InvokeFinished()
        {
            // There is no null check here because the only caller runs it after testing Finished
            // != null in the setter.
            Finished(this, EventArgs.Empty);
        }

        /// <summary>
        /// The default is true, so the finished dialog is on unless XAML or a binding sets it
        /// false.
        /// </summary>
        public static readonly DependencyProperty ToRaseFinishedProperty =
            DependencyProperty.Register("ToRaseFinished", typeof(bool), typeof(StatusControl),
                                        new UIPropertyMetadata(true));
        public bool ToRaseFinished
        {
            get { return (bool)GetValue(ToRaseFinishedProperty); }
            set { SetValue(ToRaseFinishedProperty, value); }
        }

        public delegate void FinishedHandler(object sender, EventArgs e);

        public event FinishedHandler Finished;

        public StatusControl()
        {
            InitializeComponent();
        }

        public bool IsRunning
        {
            // Returns false for every state, even though the CurrentState setter notifies it.
            get { return false; }
        }

        public Visibility ControlVisibility
        {
            get
            {
                // The panel is collapsed only before a scan starts and is shown for every other
                // state.
                return CurrentState == ScanState.NoStart ? Visibility.Collapsed : Visibility.Visible;
            }
         
        }
      
        public Visibility RunningVisibility
        {
            get
            {
                return CurrentState == ScanState.Running ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility FinishedVisibility
        {
            get
            {
                return CurrentState == ScanState.Finished ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility StoppedByUser
        {
            get 
            {
                // Visible only while the state is StoppedByUser, otherwise collapsed.
                return CurrentState == ScanState.StoppedByUser ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region Implementation of INotifyPropertyChanged



        public event PropertyChangedEventHandler PropertyChanged;


        private void NotifyPropertyChanged(String info)
        {
            // Skips raising when nothing, such as a binding, has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
