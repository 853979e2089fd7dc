/*
 * Keeps the hosts panel tree in step with the DLPNetworkModel singleton. The constructor puts the
 * all-hosts node first in Children and subscribes to the model's group and host add/remove events,
 * turning each into adding or removing a HostGroupViewModel or HostViewModel found by name. Group
 * nodes report rename start and finish; the panel remembers the name at start and on finish
 * restores it on cancel, swaps a clashing name for the next free "New Group N" and saves the
 * database if the name changed. FullModelUpdate refreshes every node after group changes, after
 * each model transaction ends and when Children is replaced.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.HostPanel
{
    public class HostsPanelViewModel : INotifyPropertyChanged
    {
        #region CONSTRUCTORS

        /// <summary>
        /// {0} is filled with 1, 2, 3 and so on by GetAvailableHostGroupName until a name is found
        /// that no child uses.
        /// </summary>
        private const string GROUP_NAME_FORMAT = "New Group {0}";
       
        private readonly AllHostsGroupViewModel _allHostsGroupViewModel;
        private ObservableCollection<HostGroupViewModel> _children;
        private List<HostsPanelItemViewModel> _selectedItems;
        private Random r = new Random();
        /// <summary>
        /// Name captured when a rename starts; an empty value means no rename is in progress, so
        /// group_RenamingFinished only resets it.
        /// </summary>
        private string oldName = string.Empty;

        /// <summary>
        /// Constructor of model for hosts panel
        /// Tie the model to main DLP network model
        /// </summary>
        public HostsPanelViewModel()
        {
            // create AllHosts Node
            _allHostsGroupViewModel = new AllHostsGroupViewModel(DLPNetworkModel.Instance.AllHostsGroup, this);
            // add AllHosts node to Children
            Children.Add(AllHostsViewModel);
            
            // add handler to add group node
            DLPNetworkModel.Instance.OnGroupAdded += g =>
                                                         {
                                                             // Every new group node routes its rename events
                                                             // through this panel, so duplicate checks and saving
                                                             // apply to it; the OnGroupRemoved handler detaches
                                                             // them again.
                                                             var hg = new HostGroupViewModel(g, this);
                                                             hg.RenamingStarts += group_RenamingStarts;
                                                             hg.RenamingFinished += group_RenamingFinished;
                                                             Children.Add(hg);
                                                             FullModelUpdate();
                                                             // The group whose name equals JustAddedGroup is
                                                             // selected and opened for editing. Clearing the
                                                             // marker stops a later group with the same name from
                                                             // being opened as well.
                                                             if (hg.Name == JustAddedGroup)
                                                             {
                                                                 hg.IsSelected = true;
                                                                 hg.IsEditing = true;
                                                                 JustAddedGroup = string.Empty;
                                                             }
                                            };
            // add handler to remove group node
            DLPNetworkModel.Instance.OnGroupRemoved += g =>
                                                           {
                                                               var f = Children.FirstOrDefault(hg => hg.Name.Equals(g.Name));
                                                               if (f!=null)
                                                               {
                                                                   // Handlers are detached before removal so the
                                                                   // dropped node no longer calls back into this panel.
                                                                   f.RenamingStarts -= group_RenamingStarts;
                                                                   f.RenamingFinished -= group_RenamingFinished;
                                                                   Children.Remove(f);
                                                               }
                                                               // Runs even when no node matched the removed group.
                                                               FullModelUpdate();
                                                           };
            // add handler to add host node
            DLPNetworkModel.Instance.OnHostAddedToGroup += (g, h) =>
                                                               {
                                                                   var f = Children.FirstOrDefault(hg => hg.Name.Equals(g.Name));
                                                                   if (f != null)
                                                                   {
                                                                       // A host whose group has no node here is ignored.
                                                                       // Host changes do not trigger FullModelUpdate.
                                                                       f.Children.Add(new HostViewModel(h, f));
                                                                   }
                                                               };
            // add handler to remove host node
            DLPNetworkModel.Instance.OnHostRemovedFromGroup += (g, h) =>
                                                               {
                                                                   var f = Children.FirstOrDefault(hg => hg.Name.Equals(g.Name));
                                                                   if (f != null)
                                                                   {
                                                                       // Hosts are matched by Name, and only the first
                                                                       // match is removed.
                                                                       var fh =
                                                                           f.Children.FirstOrDefault(
                                                                               hh => hh.Name.Equals(h.Name));
                                                                       if (fh != null)
                                                                       {
                                                                           f.Children.Remove(fh);
                                                                       }
                                                                   }
                                                               };

            // add refresh on endDeserialization
            DLPNetworkModel.Instance.OnEndTransaction += () => FullModelUpdate();
        }

        #endregion

        private void group_RenamingFinished(HostGroupViewModel model, bool isCancel)
        {
            // Skips all checks when no rename was started.
            if (oldName != string.Empty)
                {
                    if (isCancel)
                    {
                        model.Name = oldName;
                    }
                    // Compares against every other node, the all-hosts node included. Example:
                    // renaming to "New Group 1" while another group has that name gives "New Group
                    // 2", because the renamed node itself still holds "New Group 1" during the
                    // search.
                    var testList = Children.Except(new List<HostGroupViewModel>() {model});
                    if (testList.Any(x => x.Name == model.Name ))
                    {
                        model.Name = GetAvailableHostGroupName();
                    }
                    // The name was edited on the entity itself; store it.
                    if (model.Name != oldName)
                    {
                        // The save is wrapped in the shared DbLock so it cannot overlap other code
                        // that locks the same object.
                        lock (DLPDbContext.Instance.DbLock)
                        {
                            DLPDbContext.Instance.SaveChanges();
                        }
                    }
            }
            // Reset so a finish without a matching start does nothing.
            oldName = string.Empty;
        }

        private void group_RenamingStarts(HostGroupViewModel model)
        {
            // A blank name is replaced before it is captured, so oldName is never empty for a
            // started rename, and a cancel restores the generated name.
            if (String.IsNullOrWhiteSpace(model.Name))
            {
                model.Name = GetAvailableHostGroupName();
            }
            oldName = model.Name;
        }

        /// <summary>
        /// Reads _children directly, so Children must already exist, as the constructor ensures.
        /// Example: with children "New Group 1" and "New Group 3", 1 is taken and 2 is free, so it
        /// returns "New Group 2".
        /// </summary>
        public string GetAvailableHostGroupName()
        {
            string name2Test = "";
            int i = 1;
            do
            {
                name2Test = String.Format(GROUP_NAME_FORMAT, i);
                ++i;
            } while (_children.Any(x => x.Name == name2Test));
            return name2Test;
        }

        /// <summary>
        /// Gets or sets Children observable collection 
        /// </summary>
        public ObservableCollection<HostGroupViewModel> Children
        {
            get
            {
                // Created lazily on first read.
                return _children ?? (_children = new ObservableCollection<HostGroupViewModel>());
            }
            set
            {
                // A null or identical collection is ignored; a real replacement refreshes all
                // nodes.
                if (_children != value && value != null)
                {
                    _children = value;
                    FullModelUpdate();
                }
            }
        }

        /// <summary>
        /// Gets or sets currently selected items
        /// </summary>
        public List<HostsPanelItemViewModel> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                // Stores the list without raising PropertyChanged.
                if (_selectedItems != value)
                {
                    _selectedItems = value;
                }
            }
        }

        public AllHostsGroupViewModel AllHostsViewModel
        {
            get
            {
                return _allHostsGroupViewModel;
            }
        }

        /// <summary>
        /// Refreshes the all-hosts node first, then each node in Children, which also holds the
        /// all-hosts node.
        /// </summary>
        public void FullModelUpdate()
        {
            _allHostsGroupViewModel.NotifyFullUpdate();
            foreach (var hg in Children)
            {
                hg.NotifyFullUpdate();
            }
        }

#region Implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

#endregion

        /// <summary>
        /// Group name to select and start editing when OnGroupAdded reports it; cleared once used.
        /// </summary>
        public string JustAddedGroup { get; set; }
    }
}
