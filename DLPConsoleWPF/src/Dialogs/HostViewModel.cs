/*
 * Wraps a Host as a host-level row. Name comes from the host, Share shows how many shares it has,
 * NodeVisibility is always false, and IsSelected is a bindable flag.
 */
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// This is the host view model.
    /// </summary>
    public class HostViewModel : HostShareViewModel
    {
        private readonly Host _host;
        private bool _isSelected;

        public HostViewModel(Host host)
        {
            _host = host;
        }

        public Host Host
        {
            get
            {
                return _host;
            }
        }

        #region Overrides of HostsPanelItemViewModel

        public override string Name
        {
            get
            {
                // A missing host gives a null Name rather than an exception.
                if (_host == null)
                {
                    return null;
                }
                return _host.Name;
            }
        }

        public override string Share
        {
            // For example, a host with 3 shares shows "(3 shares)".
            get { return "(" + _host.Shares.Count + " shares)"; }
        }

        public override bool NodeVisibility
        {
            get { return false; }
        }

        #endregion

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Skipping equal values stops PropertyChanged from firing when the selection has
                // not actually changed.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
    }
}
