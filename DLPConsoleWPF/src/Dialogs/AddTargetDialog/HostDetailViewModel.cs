/*
 * Wraps one Host as a tree node in the add-target dialog and holds one ShareDetailModel for each
 * of its shares, sorted by name. The host's check state is not stored: IsChecked is derived from
 * its shares, and setting it pushes the value down to every share. Each share then reports its
 * change back through NotifyPropertyChanged, so the host's tri-state box refreshes. Selection
 * changes go to whatever handler is assigned to OnHostSelectionChanged. GetCheckedTargets collects
 * the UNC paths of the checked shares.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
    /// <summary>
    /// This class is used in one context:
    /// treeview items, representing the HOST node, uses the HostDetailViewModel class.
    /// </summary>
    public class HostDetailViewModel : INotifyPropertyChanged, IAddTargetElement
    {
        #region fields
        private Host _host;
        private Boolean? _isChecked;
        private Boolean _isSelected;
        private Boolean _isExpanded;
        private HostGroupNodeModel _hostGroup;
        private ObservableCollection<ShareDetailModel> _shares;
        private ShareFilter _filter;
        #endregion

        #region OnHostSelectionChangedDelegate
        /// <summary>
        /// Called with this instance only after IsSelected actually changes value; if nothing is
        /// assigned, a selection change only raises PropertyChanged.
        /// </summary>
        public OnHostSelectionChanged OnHostSelectionChanged
        {
            get;
            set;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Create a HostDetailViewModel using the parameter host.
        /// </summary>
        public HostDetailViewModel(Host host)
        {
            if (host != null)
            {
                _host = host;
                // populate treeview with shares
                _shares = new ObservableCollection<ShareDetailModel>();
                List<Share> shares = host.Shares.ToList();
                // Sorting a copy leaves host.Shares untouched. Each ShareDetailModel gets this
                // instance as its parent so that its IsChecked setter can notify this host.
                shares.Sort((x, y) => x.Name.CompareTo(y.Name));
                foreach (Share s in shares)
                {
                    _shares.Add(new ShareDetailModel(s, this));
                }
            }
            this.Filter = new ShareFilter();
        }
        #endregion

        #region properties

        public Host Host
        {
            get { return _host; }
            set { _host = value; }
        }

        public Boolean? IsChecked
        {
            get
            {
                // True when all shares are checked, false when none are, null when mixed. An empty
                // share list reads as true, because All is true on an empty sequence. The stored
                // _isChecked field is not read here.
                if (Shares.All(x => x.IsChecked == true)) return true;
                else if (Shares.All(x => x.IsChecked == false)) return false;
                else return null;
            }
            set
            {
                _isChecked = value;
                foreach (var s in Shares)
                {
                    // Operator precedence reduces this to value ?? false, so true checks every
                    // share, while both false and null uncheck them all.
                    s.IsChecked = value ?? false && value != null;
                }
            }
        }

        public Boolean IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The guard keeps repeated assignments of the same value from raising
                // PropertyChanged or calling the handler again.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                    if (this.OnHostSelectionChanged != null) this.OnHostSelectionChanged(this);
                }
            }
        }

        public Boolean IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; NotifyPropertyChanged(""); }
        }

        public HostGroupNodeModel Group
        {
            get { return _hostGroup; }
            set { _hostGroup = value; }
        }

        public String Name
        {
            get
            {
                return _host.Name;
            }
        }

        public Boolean Focusable
        {
            get { return true; }
        }

        public ObservableCollection<ShareDetailModel> Shares
        {
            get
            {
                return _shares;
            }
            set
            {
                _shares = value;
            }
        }

        public ShareFilter Filter
        {
            get { return _filter; }
            // Raising FilteredShares makes bindings re-read that property, which rebuilds the
            // collection with the new filter.
            set { _filter = value; NotifyPropertyChanged("FilteredShares"); }
        }

        public ObservableCollection<ShareDetailModel> FilteredShares
        {
            // A new collection is built on every read, so it reflects Shares and Filter at that
            // moment and does not track later edits unless FilteredShares is raised again.
            get { return new ObservableCollection<ShareDetailModel>(this.Filter.Filtrate(this.Shares)); }
        }
        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies that a certain property has changed.
        /// </summary>
        /// <param name="info">The name of the property that changed.</param>
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region methods

        public List<String> GetCheckedTargets()
        {
            if (_shares != null)
            {
                // Returns the UNC path of each checked share in sorted share order, or an empty
                // list when no shares were created.
                return _shares.Where(x => x.IsChecked).Select(x => x.UNCPath).ToList();
            }
            return new List<string>();
        }
        #endregion
    }
}
