/*
 * Code-behind for a tree of host groups, status nodes and hosts that adds multi-selection to the
 * single-selection WPF TreeView. The constructor hooks OnTreeViewSelectedItemChanged. That handler
 * reads non-public TreeView members by reflection to find the parent status node, sets IsSelected
 * on the view models, and writes the result to SelectedItems and then SelectedCount. The
 * SelectedItems change callback pushes the list into the view model. Ctrl toggles items, Shift
 * selects a name-sorted range under one parent through ShiftSelect, and lastSelectedStatusModel
 * carries the previous status node from one selection change to the next. Other handlers raise
 * selection commands on focus, fill the context menu, select hosts on request and drive in-place
 * group renaming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;
using NLog;

namespace DLPConsoleWPF.HostPanel
{
    using MenuItem = System.Windows.Controls.MenuItem;

    /// <summary>
    ///     Interaction logic for HostsPanel.xaml
    /// </summary>
    public partial class HostsPanel
    {
        // Using a DependencyProperty as the backing store for IsLastActivated.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLastActivatedProperty =
            DependencyProperty.Register("IsLastActivated", typeof(bool), typeof(HostsPanel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// If this non-public property is not found, AllowMultiSelection never hooks the handler,
        /// and the tree keeps plain single selection.
        /// </summary>
        private static readonly PropertyInfo IsSelectionChangeActiveProperty =
            typeof(TreeView).GetProperty("IsSelectionChangeActive", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// propChanged copies each new value into HostsPanelViewModel.SelectedItems, so assigning a
        /// list here is how the selection reaches the view model.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
            typeof(List<HostsPanelItemViewModel>),
            typeof(HostsPanel),
            new UIPropertyMetadata(null, propChanged));

        public static readonly DependencyProperty SelectedCountProperty =
            DependencyProperty.Register("SelectedCount", typeof(int), typeof(HostsPanel), new UIPropertyMetadata(0));

        public static readonly DependencyProperty SelectedCountTextProperty =
            DependencyProperty.Register("SelectedCountText", typeof(string), typeof(HostsPanel),
                new UIPropertyMetadata(""));

        /// <summary>
        /// Parent status node of the previous selection; ShiftSelect compares it with the current
        /// one to decide whether a range can be extended.
        /// </summary>
        protected HostStatusViewModel lastSelectedStatusModel;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public HostsPanel()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates HostsTreeView.
            AllowMultiSelection(HostsTreeView);
        }

        /// <summary>
        /// The tree's view model, declared as a resource in the XAML (a resource gets no field).
        /// </summary>
        public HostsPanelViewModel HostsPanelViewModel
        {
            get { return (HostsPanelViewModel)Resources["HostsPanelViewModel"]; }
        }

        public bool IsLastActivated
        {
            get { return (bool)GetValue(IsLastActivatedProperty); }
            set { SetValue(IsLastActivatedProperty, value); }
        }

        /// <summary>
        /// Announces what gained focus: a host through Commands.NotifyHostSelected, or a group
        /// directly. A status node announces its parent group, or the all-hosts group when its
        /// parent is not a group. Anything else also falls back to the all-hosts group.
        /// </summary>
        private void TreeView_GotFocus(object sender, RoutedEventArgs e)
        {
            if (HostsTreeView.SelectedItem is HostViewModel)
            {
                HostViewModel hvm = HostsTreeView.SelectedItem as HostViewModel;
                Commands.NotifyHostSelected.Execute(hvm.Host, null);
            }
            else if (HostsTreeView.SelectedItem is HostGroupViewModel)
            {
                HostGroupViewModel hgvm = HostsTreeView.SelectedItem as HostGroupViewModel;
                HostGroupViewModel.NotifyHostGroupSelected.Execute(hgvm.HostGroup, null);
            }
            else if (HostsTreeView.SelectedItem is HostStatusViewModel)
            {
                var hsvm = HostsTreeView.SelectedItem as HostStatusViewModel;
                var hgvm = hsvm.Parent as HostGroupViewModel;
                if (hgvm != null)
                    HostGroupViewModel.NotifyHostGroupSelected.Execute(hgvm.HostGroup, null);
                else
                    HostGroupViewModel.NotifyHostGroupSelected.Execute(HostsPanelViewModel.AllHostsViewModel.HostGroup, null);
            }
            else
                HostGroupViewModel.NotifyHostGroupSelected.Execute(HostsPanelViewModel.AllHostsViewModel.HostGroup, null);
        }

        /// <summary>
        /// Only clears the flags; the SelectedItems list itself keeps its entries.
        /// </summary>
        public void ClearSelection()
        {
            if (SelectedItems != null)
                foreach (var item in SelectedItems)
                {
                    item.IsSelected = false;
                }
        }

        public List<HostsPanelItemViewModel> SelectedItems
        {
            get { return (List<HostsPanelItemViewModel>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public static void propChanged(DependencyObject prop, DependencyPropertyChangedEventArgs args)
        {
            var panel = prop as HostsPanel;
            if (panel != null)
                panel.HostsPanelViewModel.SelectedItems = args.NewValue as List<HostsPanelItemViewModel>;
        }

        public int SelectedCount
        {
            get { return (int)GetValue(SelectedCountProperty); }
            set
            {
                // The text is reset first, so a count of 0, or a single selection that is not a
                // host, leaves it empty. For example, 3 gives "3 Host(s)", and one selected group
                // gives "".
                SelectedCountText = "";
                if (value > 1)
                {
                    SelectedCountText = String.Format("{0} Host(s)", value);
                }
                else if (value == 1)
                {
                    // SelectedItems must be set before a count of 1 arrives;
                    // OnTreeViewSelectedItemChanged assigns it just before SelectedCount.
                    var item = SelectedItems.FirstOrDefault();
                    if (item != null && item is HostViewModel)
                    {
                        SelectedCountText = String.Format("{0} Host(s)", value);
                    }
                }
                SetValue(SelectedCountProperty, value);
            }
        }

        public string SelectedCountText
        {
            get { return (string)GetValue(SelectedCountTextProperty); }
            set { SetValue(SelectedCountTextProperty, value); }
        }

        /// <summary>
        /// The handler stays detached for the whole method, so the IsSelected changes made below do
        /// not re-enter it.
        /// </summary>
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> args)
        {
            // infinity loop prevention
            HostsTreeView.SelectedItemChanged -= OnTreeViewSelectedItemChanged;

            // retrieve parent tree view item data context
            HostStatusViewModel parentStatus = null;
            // The TreeView's SelectedContainer leads to that item's ParentTreeViewItem, whose
            // DataContext is the status node when the host sits under one. Any failure, such as a
            // top-level item with no parent container, is logged and leaves parentStatus null.
            try
            {
                Type type = typeof(TreeView);
                PropertyInfo selectedContainerProperty = type.GetProperty("SelectedContainer",
                                                                          BindingFlags.GetProperty |
                                                                          BindingFlags.NonPublic | BindingFlags.Instance);
                var selectedContainer = selectedContainerProperty.GetValue(sender as TreeView, null) as TreeViewItem;

                type = typeof(TreeViewItem);
                selectedContainerProperty = type.GetProperty("ParentTreeViewItem",
                                                             BindingFlags.GetProperty |
                                                             BindingFlags.NonPublic | BindingFlags.Instance);
                var parentContainer = selectedContainerProperty.GetValue(selectedContainer, null) as TreeViewItem;

                parentStatus = parentContainer.DataContext as HostStatusViewModel;
            }
            catch (Exception ex)
            {
                logger.Warn("OnTreeViewSelectedItemChanged()=> Failed to retrieve data context of parent UI element {0}", ex.ToString());
                // ignore
            }

            // retrieve selected items
            var selectedItems = SelectedItems ?? new List<HostsPanelItemViewModel>();
            // Works on a copy, so the later assignment to SelectedItems stores a different
            // instance and its change callback runs.
            selectedItems = selectedItems.ToList();

            // retrieve invloved items
            HostsPanelItemViewModel newItem = args.NewValue as HostsPanelItemViewModel;
            HostsPanelItemViewModel oldItem = args.OldValue as HostsPanelItemViewModel;

            // selected item assertion
            // move in selection only in context of one parent
            if (args.NewValue != null && newItem == null)
            {
                args.Handled = true;
            }
            else if (newItem == null)
            {
                oldItem.IsSelected = false;
                selectedItems.Remove(oldItem);
            }
            else if (newItem.Parent != null && selectedItems.All(x => x.Parent == newItem.Parent) &&
                     Keyboard.Modifiers != ModifierKeys.None)
            {
                var isSelectionChangeActive = IsSelectionChangeActiveProperty.GetValue(HostsTreeView, null);

                // Set to true while several IsSelected flags change, then restored to the value
                // read just above once the branch ends.
                IsSelectionChangeActiveProperty.SetValue(HostsTreeView, true, null);
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    // With Ctrl, the previous item stays selected and joins the list, and the new
                    // item is kept or dropped according to its current IsSelected state.
                    if (oldItem != null) oldItem.IsSelected = true;
                    if (oldItem != null && !selectedItems.Contains(oldItem)) selectedItems.Add(oldItem);

                    if (newItem.IsSelected)
                    {
                        newItem.IsSelected = true;
                        if (!selectedItems.Contains(newItem)) selectedItems.Add(newItem);
                    }
                    else
                    {
                        newItem.IsSelected = false;
                        selectedItems.Remove(newItem);
                    }
                }
                else if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    // With Shift, the range is taken from the first selected item to the new one,
                    // provided the previous and current parent status nodes match.
                    selectedItems = ShiftSelect(HostsTreeView, lastSelectedStatusModel, parentStatus, newItem,
                                                selectedItems);
                }

                IsSelectionChangeActiveProperty.SetValue(HostsTreeView, isSelectionChangeActive, null);
            }
            else if (!ReferenceEquals(newItem, oldItem))
            {
                // unselect all
                selectedItems.ForEach(item => { item.IsSelected = false; });
                selectedItems.Clear();

                // select new
                newItem.IsSelected = true;
                selectedItems.Add(newItem);
            }

            // SelectedItems is set before SelectedCount because the count setter reads it.
            // lastSelectedStatusModel is stored for the next Shift selection.
            SelectedItems = selectedItems;
            SelectedCount = selectedItems.Count;
            lastSelectedStatusModel = parentStatus;

            // restore event handler
            HostsTreeView.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        public void AllowMultiSelection(TreeView treeView)
        {
            if (IsSelectionChangeActiveProperty == null)
            {
                return;
            }

            treeView.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        /// <summary>
        /// Returns the new selection. An empty list just takes the clicked item. If the previous
        /// and current parent statuses differ, the selection restarts with the clicked item.
        /// Otherwise it selects the inclusive range, by position, among the clicked item's host
        /// siblings.
        /// </summary>
        private static List<HostsPanelItemViewModel> ShiftSelect(TreeView treeView,
                                                                 HostStatusViewModel lastSelected,
                                                                 HostStatusViewModel selected,
                                                                 HostsPanelItemViewModel treeViewItem,
                                                                 List<HostsPanelItemViewModel> selectedItems)
        {
            if (selectedItems.Count == 0)
            {
                treeViewItem.IsSelected = true;
                selectedItems.Add(treeViewItem);
                return selectedItems;
            }

            // A missing status node counts as Undefined, so two selections that both lack a status
            // node are treated as the same context.
            var lastStatus = lastSelected != null ? lastSelected.HostStatus : HostStates.Undefined;
            var newStatus = selected != null ? selected.HostStatus : HostStates.Undefined;

            // When a host group was chosen 
            if (lastStatus != newStatus)
            {
                selectedItems.ForEach(item => { item.IsSelected = false; });
                selectedItems.Clear();

                treeViewItem.IsSelected = true;
                selectedItems.Add(treeViewItem);
                return selectedItems;
            }

            // Keeps only hosts, and only those in the shared state unless it is Undefined. They
            // are sorted by Name with culture-aware comparison, so the range follows the visible
            // alphabetical order.
            var items = treeViewItem.Parent.Children.Where(c => c is HostViewModel && ((newStatus==HostStates.Undefined) || ((HostViewModel) c).Host.HostState==newStatus)).ToList();
            items.Sort((x, y) => String.Compare(x.Name, y.Name));

            // Example: sorted A, B, C, D with D selected first and B clicked gives 3 and 1, so B
            // through D are selected and A is cleared. If the first item is not in the list,
            // IndexOf gives -1, and the range runs from index 0 to the clicked item.
            var firstSelected = items.IndexOf(selectedItems.First());
            var secondSelected = items.IndexOf(treeViewItem);

            int first = Math.Min(firstSelected, secondSelected);
            int last = Math.Max(firstSelected, secondSelected);

            // Clearing first means the result holds only items inside the range. Entries outside
            // items leave the list without their IsSelected being changed.
            selectedItems.Clear();
            for (var i = 0; i < items.Count; i++)
            {
                if (first <= i && i <= last)
                {
                    items[i].IsSelected = true;
                    selectedItems.Add(items[i]);
                }
                else
                {
                    items[i].IsSelected = false;
                    selectedItems.Remove(items[i]);
                }
            }

            return selectedItems;
        }

        /// <summary>
        /// Every top-level tree item must be a HostGroupViewModel; the foreach cast throws
        /// InvalidCastException otherwise.
        /// </summary>
        public void RefreshAll()
        {
            foreach (HostGroupViewModel hvn in HostsTreeView.Items)
            {
                hvn.NotifyFullUpdate();
            }
        }

        /// <summary>
        /// For a host row whose sender is a StackPanel, fills each non-separator menu item tagged
        /// "FillByGroups" with add-to-group entries. Those entries use the current selection, or
        /// only the clicked host when SelectedItems is null, along with the clicked host's parent
        /// group name.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var fe = sender as FrameworkElement;
            HostViewModel hmv = fe.DataContext as HostViewModel;
            if(hmv != null)
            {
                Host host = hmv.Host;
                String hostGroup = hmv.Parent.Name;
            
                StackPanel sp = sender as StackPanel;
                if(sp != null)
                {
                    ContextMenu cm = sp.ContextMenu;
                    if ( cm != null && cm.Items.Count > 0)
                    {
                        foreach (Object item in cm.Items)
                        {
                            if (item is Separator) continue;
                            MenuItem menu = item as MenuItem;
                            
                            if ("FillByGroups".Equals(menu.Tag))
                                UcHostsAddRemoveMenu.FillAddToGroupMenuItems(menu, SelectedItems ?? new List<HostsPanelItemViewModel> {hmv}, hostGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flags under the all-hosts node, then selects the first host there that
        /// matches by reference; an unknown host leaves nothing selected.
        /// </summary>
        public void SelectHost(Host host)
        {
            foreach (var child in HostsPanelViewModel.AllHostsViewModel.Children)
            {
                child.IsSelected = false;
            }

            var hvm = HostsPanelViewModel.AllHostsViewModel.Children.OfType<HostViewModel>().FirstOrDefault(c => c.Host == host);            
            if(hvm != null)
            {
                hvm.IsSelected = true;
            }
        }

        /// <summary>
        /// Only children of the all-hosts node are deselected first.
        /// </summary>
        public void SelectHostInGroup(Host host, HostGroup group)
        {
            foreach (var child in HostsPanelViewModel.AllHostsViewModel.Children)
            {
                child.IsSelected = false;
            }

            // first - check root node            
            var hgvm =  this.HostsPanelViewModel.Children.OfType<HostGroupViewModel>().FirstOrDefault(c => c.HostGroup == group);
            // A group not found among the top-level nodes falls back to the all-hosts node.
            if(hgvm ==null)
            {
                hgvm = this.HostsPanelViewModel.AllHostsViewModel;
            }
            var hvm = hgvm.Children.OfType<HostViewModel>().FirstOrDefault(c => c.Host == host);
            if (hvm != null)
            {
                hvm.IsSelected = true;
                return;
            } 
            
            //second - check all hosts node            
            hvm = this.HostsPanelViewModel.AllHostsViewModel.Children.OfType<HostViewModel>().FirstOrDefault(c => c.Host == host);
            if (hvm != null)
            {
                hvm.IsSelected = true;
            }
        }

        /// <summary>
        /// A double-click or more on a group node starts renaming, and Handled keeps the click from
        /// being processed further.
        /// </summary>
        private void OnGroupNodeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
            {
                var hgvm = (sender as FrameworkElement).DataContext as HostGroupViewModel;
                if (hgvm == null) return;

                hgvm.IsEditing = true;
                e.Handled = true;
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Focus moving to another element cancels the rename and clears the validation error. A
        /// null new focus returns early and keeps editing.
        /// </summary>
        private void textBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == null) return;
            
            ((HostGroupViewModel)((TextBox)sender).DataContext).IsRenameCancel = true;
            ((HostGroupViewModel)((TextBox)sender).DataContext).IsEditing = false;
            ((HostGroupViewModel)((TextBox)sender).DataContext).IsNameValidationError = false;
        }

        /// <summary>
        /// Enter checks the name: blank names are rejected, and so is a name equal to another
        /// top-level node's name with case-sensitive comparison. Otherwise editing ends and the
        /// error flag clears. Escape cancels the rename.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            HostGroupViewModel hvm = ((TextBox)sender).DataContext as HostGroupViewModel;

            if (e.Key == Key.Return)
            {
                if(string.IsNullOrWhiteSpace(hvm.Name.Trim()))
                {
                    hvm.ValidationErrorText = "Host group name can't be empty.";
                    hvm.IsNameValidationError = true;
                }
                else
                {
                    var groups = this.HostsPanelViewModel.Children.Except(new List<HostGroupViewModel>() { hvm });
                    if (groups.Any(x => x.Name == hvm.Name))
                    {
                        hvm.ValidationErrorText = "Host group with such a name alredy exists.";
                        hvm.IsNameValidationError = true;
                    }
                    else
                    {
                        hvm.IsNameValidationError = false;
                        hvm.IsEditing = false;
                    }
                }
            }

            if (e.Key == Key.Escape)
            {
                hvm.IsRenameCancel = true;
                hvm.IsEditing = false;
            }
        }

        /// <summary>
        /// Focuses the text box once it becomes visible, so typing goes straight into it when
        /// editing starts.
        /// </summary>
        private void textBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((TextBox)sender).Visibility == Visibility.Visible)
                Keyboard.Focus((TextBox)sender);
        }
    }
}
