/*
 * Builds a group node for the add-target dialog's tree from a HostGroup and holds one
 * HostDetailViewModel per host, sorted by name. Host view models are shared across groups. When a
 * host already appears in a group in the passed list, that same instance is reused, so checking
 * its shares in one group shows in every group that contains it. The group's check state is
 * derived from the shares of all its hosts, and setting it pushes the value down to them.
 * GetCheckedTargets gathers the checked UNC paths host by host.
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
    /// This class is used to represent HostGroup elements in the TreeView of new target selection dialog.
    /// </summary>
    public class HostGroupNodeModel : INotifyPropertyChanged, IAddTargetElement
    {
        #region fields
        /// <summary>
        /// Assigned only by the second constructor; when IsSelected is set to true, this model
        /// receives the group as its SelectedHost.
        /// </summary>
        private AddTargetDialogViewModel parentDialogModel;
        private String _name;
        private String _groupIcon;
        private ObservableCollection<HostDetailViewModel> _hosts = new ObservableCollection<HostDetailViewModel>();
        private ObservableCollection<ShareDetailModel> _shares = new ObservableCollection<ShareDetailModel>();
        private ShareFilter _filter;
        private Boolean? _isChecked;
        private Boolean _isExpanded;
        #endregion

        #region constructor

        /// <summary>
        /// Leaves the name, the filter and the dialog model unset, with an empty host list.
        /// </summary>
        public HostGroupNodeModel()
        {
        }

        public HostGroupNodeModel(HostGroup hostGroup, ObservableCollection<HostGroupNodeModel> listOfGroups,
            AddTargetDialogViewModel addTargetDialogVM)
        {
            this.parentDialogModel = addTargetDialogVM;
            _name = hostGroup.Name;
            _hosts = new ObservableCollection<HostDetailViewModel>();
            // get hosts ordered by name
            List<Host> hosts = hostGroup.Hosts.ToList();
            hosts.Sort((x, y) => x.Name.CompareTo(y.Name));

            foreach (Host h in hosts)
            {
                bool isHostExisting = false;
                // Looks for a Host equal to h among every host of every group passed in. The inner
                // break stops at the first match and the outer break stops scanning further
                // groups, so the host is added only once to this group.
                foreach (HostGroupNodeModel groupModel in listOfGroups)
                {
                    foreach (HostDetailViewModel hModel in groupModel.Hosts)
                    {
                        if (hModel.Host.Equals(h))
                        {
                            isHostExisting = true;
                            _hosts.Add(hModel);
                            break;
                        }
                    }
                    if (isHostExisting) break;
                }
                if (!isHostExisting)
                    _hosts.Add(new HostDetailViewModel(h) { OnHostSelectionChanged = (vm) => { if (vm.IsSelected)addTargetDialogVM.SelectedHost = vm; } });
            }
            this.Filter = new ShareFilter();
        }

        #endregion

        #region Properties

        public Boolean Focusable
        {
            get
            {
                return true;
            }
        }

        public bool IsSelected
        {
            get
            {
                // Operator precedence reduces this to _isChecked ?? false, so null reads as not
                // selected. The field is shared with the IsChecked setter, so checking the group
                // also makes IsSelected read true.
                if (_isChecked ?? false && _isChecked != null) return true;
                else return false;
            }
            set
            {
                // The null test lets an assignment through even when it equals the field. For
                // example, field null and value null still runs, while field false and value false
                // is skipped.
                if (_isChecked != value || _isChecked == null)
                {
                    _isChecked = value;
                    NotifyPropertyChanged("IsSelected");
                    if (_isChecked ?? false && _isChecked != null)
                    {
                        this.parentDialogModel.SelectedHost = this;
                    }
                }
            }
        }

        #region Groupnode Properties

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public String Icon
        {
            get
            {
                return _groupIcon;
            }
            set { _groupIcon = value; }
        }

        public ObservableCollection<HostDetailViewModel> Hosts
        {
            get
            {
                return _hosts;
            }
            set
            {
                _hosts = value;
                NotifyPropertyChanged("Hosts");
            }
        }
        #endregion

        #region Host and Share model munipulation
        public ObservableCollection<ShareDetailModel> Shares
        {
            get
            {
                // Flattens the shares of all hosts, in host order, into a new collection on every
                // read. The items are the hosts' own ShareDetailModel instances, so checking one
                // through this collection checks it on its host.
                ObservableCollection<ShareDetailModel> shares = new ObservableCollection<ShareDetailModel>();
                foreach (HostDetailViewModel dvm in _hosts)
                {
                    foreach (var s in dvm.Shares)
                    {
                        shares.Add(s);
                    }
                }
                return shares;
            }
            set
            {
                _shares = value;
                NotifyPropertyChanged("Shares");
            }
        }

        public ShareFilter Filter
        {
            get { return _filter; }
            set { _filter = value; NotifyPropertyChanged("FilteredShares"); }
        }

        public ObservableCollection<ShareDetailModel> FilteredShares
        {
            get { return new ObservableCollection<ShareDetailModel>(this.Filter.Filtrate(this.Shares)); }
        }
        #endregion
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

        public Boolean? IsChecked
        {
            get
            {
                // True when every share of every host is checked, false when none are, null when
                // mixed. A group with no hosts or no shares reads as true, because All is true on
                // an empty sequence.
                if (Shares.All(x => x.IsChecked == true)) return true;
                else if (Shares.All(x => x.IsChecked == false)) return false;
                else return null;
            }
            set
            {
                _isChecked = value;
                // Unlike the host node, a null value leaves every share as it is; only the field
                // is stored and the notification raised.
                if (value.HasValue)
                {
                    foreach (ShareDetailModel s in Shares)
                    {
                        s.IsChecked = value.Value;
                    }
                }
                NotifyPropertyChanged("");
            }
        }

        public Boolean IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; NotifyPropertyChanged(""); }
        }
        #endregion

        #region methods

        public List<String> GetCheckedTargets()
        {
            if (_hosts == null) return new List<string>();
            // Appends each host's checked UNC paths in host order into one list. A host shared
            // with other groups contributes its paths here as well.
            return _hosts.Aggregate(new List<string>(), (list, x) =>
             {
                 list.AddRange(x.GetCheckedTargets());
                 return list;
             });
        }
        #endregion
    }
}
