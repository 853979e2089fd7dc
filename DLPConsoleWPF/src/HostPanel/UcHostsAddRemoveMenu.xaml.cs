/*
 * Builds the plus and minus pop-up menus of the hosts panel and declares the routed commands their
 * items raise. Clicking the plus image closes the plus-button bubble, opens the add menu and
 * rebuilds its add-to-group submenu from the panel's current selection. Clicking the minus image
 * only opens the remove menu. The static FillAddToGroupMenuItems fills that submenu, and each
 * group entry hands AddHostToGroup the selected hosts followed by a marker item that names the
 * target group, so a handler finds the group as the list's last element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using DLPConsoleWPF.Core;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System;

namespace DLPConsoleWPF.HostPanel
{
    using MenuItem = System.Windows.Controls.MenuItem;

    public partial class UcHostsAddRemoveMenu : UserControl
    {
        /* Commands */
        public static readonly RoutedCommand CreateNewGroup = new RoutedCommand("CreateNewGroup", typeof(UcHostsAddRemoveMenu));
        /// <summary>
        /// Menu items raise these routed commands, which travel up the element tree to whatever
        /// CommandBinding handles them.
        /// </summary>
        public static readonly RoutedCommand DiscoverMicrosoftNetworks = new RoutedCommand("DiscoverMicrosoftNetworks", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand ImportSingleHost = new RoutedCommand("ImportSingleHost", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand ImportHostsFromIPRange = new RoutedCommand("ImportHostsFromIPRange", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand ImportHostsFromAD = new RoutedCommand("ImportHostsFromAD", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand ImportHostsFromFile = new RoutedCommand("ImportHostsFromFile", typeof(UcHostsAddRemoveMenu));

        public static readonly RoutedCommand RemoveHostFromSystem = new RoutedCommand("RemoveHostFromSystem", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand RemoveHostFromGroup = new RoutedCommand("RemoveHostFromGroup", typeof(UcHostsAddRemoveMenu));

        public static readonly RoutedCommand RemoveGroup = new RoutedCommand("RemoveGroup", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand RemoveGroupFromSystem = new RoutedCommand("RemoveGroupFromSystem", typeof(UcHostsAddRemoveMenu));

        public static readonly RoutedCommand AddHostToGroup = new RoutedCommand("AddHostToGroup", typeof(UcHostsAddRemoveMenu));
        public static readonly RoutedCommand AddHostToNewGroup = new RoutedCommand("AddHostToNewGroup", typeof(UcHostsAddRemoveMenu));

        public static readonly RoutedCommand RenameHostGroup = new RoutedCommand("RenameHostGroup", typeof(UcHostsAddRemoveMenu));

        public UcHostsAddRemoveMenu()
        {
            InitializeComponent();
            // Registers the bubble under this control so the plus click can later close it by the
            // name "HostPlusButtonBubble".
            DLPBubblesEngine.Instance.RegisterBubble(HostPlusButtonBubble, this);
        }

        private void OnPlusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DLPBubblesEngine.Instance.CloseBubble("HostPlusButtonBubble");
            AddMenu.IsOpen = true;
            // The submenu is rebuilt on every open so it matches the current selection;
            // DataContext must be a HostsPanel, or the cast or member access throws.
            FillAddToGroupMenuItems(AddToGroupMenuItem, ((HostsPanel)this.DataContext).SelectedItems);
        }

        /// <summary>
        /// Clears and refills parentItem with a new-group entry, a separator and one entry per host
        /// group, then shows it; a null host list, or a first host without a parent, collapses it
        /// instead.
        /// </summary>
        public static void FillAddToGroupMenuItems(MenuItem parentItem, List<HostsPanelItemViewModel> hosts, string group = null)
        {
            if (hosts != null)
            {
                var hostGroups = new ObservableCollection<HostGroup>();
                // Works on a copy, so removing the all-hosts group leaves the model's own
                // collection untouched.
                hostGroups = new ObservableCollection<HostGroup>(DLPNetworkModel.Instance.HostGroups);
                hostGroups.Remove(DLPNetworkModel.Instance.AllHostsGroup);

                // Only the first host is checked: a top-level host with no parent hides the
                // submenu entirely.
                if (hosts.Count > 0 && hosts[0].Parent == null)
                {
                    parentItem.Visibility = Visibility.Collapsed;
                    return;
                }

                IEnumerable<HostGroup> existingGroups = null;
                // For a single host, groups already holding a host of the same name are left out;
                // with several hosts or none, existingGroups stays null and every group is listed.
                if (hosts.Count == 1)
                {
                    existingGroups = hostGroups.Except(hostGroups.Where(x => x.Hosts.Any<Host>(z => z.Name.Equals(hosts[0].Name))));
                }

                parentItem.Items.Clear();
                // The new-group entry gets the plain host list, with no group marker appended.
                parentItem.Items.Add(new MenuItem { Header = "<New Group>", Command = UcHostsAddRemoveMenu.AddHostToNewGroup, CommandParameter = hosts });
                parentItem.Items.Add(new Separator());
                foreach (var g in existingGroups ?? hostGroups)
                {
                    // Each entry gets its own copy so the marker added next doesn't pile up in one
                    // shared list. Example: hosts [A, B] and groups G1, G2 give G1 the parameter
                    // [A, B, G1 marker] and G2 [A, B, G2 marker].
                    var x = new List<HostsPanelItemViewModel>(hosts);
                    x.Add(new FakeItem { Name = g.Name, Parent = null });
                    if (group != null)
                    {
                        parentItem.Items.Add(new MenuItem { Header = g.Name, Command = AddHostToGroup, CommandParameter = x });
                    }
                    else
                    {
                        parentItem.Items.Add(new MenuItem { Header = g.Name, Command = AddHostToGroup, CommandParameter = x });
                    }
                }
                parentItem.Visibility = Visibility.Visible;
            }
            else
            {
                parentItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Marker entry that carries only a group name; its selection-change override does nothing.
        /// </summary>
        private class FakeItem: HostsPanelItemViewModel
        {
            protected override void OnSelectionChanged(bool selected)
            {
            }
        }

        private void OnMinusMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RemoveMenu.IsOpen = true;
        }

        public MasterPage MasterPageReference { get; set; }

        private void AddToGroupMenuItem_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
