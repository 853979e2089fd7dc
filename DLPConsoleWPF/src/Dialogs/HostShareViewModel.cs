using System;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Abstract implementation of node node in Computer tree in Common File Access settings dialog
    /// </summary>
    public abstract class HostShareViewModel : DispatcherObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Status. Status is the only property in this class that raises
        /// PropertyChanged.
        /// </summary>
        private string _status;

        /// <summary>
        /// Gets share name
        /// </summary>
        public virtual string Name { get { return ""; } }

        /// <summary>
        /// Gets share path
        /// </summary>
        public virtual string Share { get { return ""; } }

        /// <summary>
        /// Share found documents
        /// </summary>
        public string Documents { get; set; }

        /// <summary>
        /// Share Risk level
        /// </summary>
        public string Risk { get; set; }

        /// <summary>
        /// Share analysis progress
        /// </summary>
        public string Progress { get; set; }

        /// <summary>
        /// Status description
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                // Notification is raised only when the value really changes, so assigning the same
                // status again does not refresh bindings. Documents, Risk and Progress never
                // notify.
                if (_status != value)
                {
                    _status = value;
                    NotifyPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Gets or sets node visibility
        /// </summary>
        public virtual bool NodeVisibility { get; set; }

        public virtual event PropertyChangedEventHandler PropertyChanged=null;

        /// <summary>
        /// Notify property changes
        /// </summary>
        /// <param name="info">property name</param>
        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }            
        }

        /// <summary>
        /// Gets risk icons
        /// </summary>
        public virtual string RiskIcon { get { return ""; } }

        /// <summary>
        /// Gets low, medium, high risk label.
        /// </summary>
        public virtual string RiskText { get { return ""; } }

        /// <summary>
        /// Gets risk icon visibility
        /// </summary>
        public virtual Visibility RiskIconVisibility { get { return Visibility.Collapsed; } }

        /// <summary>
        /// Gets or sets documents count
        /// </summary>
        public virtual int DocumentsCount { get { return 0; } set { } }

        /// <summary>
        /// Gets DocumentsCount property visibility
        /// </summary>
        public virtual Visibility DocumentsCountVisibility { get { return Visibility.Collapsed; } }
    }
}
