/*
 * Code-behind for a borderless dialog that lists shares in targetsDetailsGrid and imported hosts
 * in a tree. It listens to the view model's IsGrouped property and groups the grid rows by
 * ParentHostModel or removes the grouping. Group header checkboxes copy their state to every share
 * in the group. Pressing Enter in the search box selects the first matching host, Space toggles
 * the selected share, and OK closes the window with DialogResult set to true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
    public partial class AddTargetDialog
    {
        /// <summary>
        /// One shared instance, so SetGrouping's Contains check can tell whether this grouping is
        /// already applied.
        /// </summary>
        private readonly PropertyGroupDescription groupDescription =
            new PropertyGroupDescription("ParentHostModel");

        private readonly string _login = "";
        private readonly string _password = "";

        public AddTargetDialog(string login, string password)
        {
            InitializeComponent();

            _login = login;
            _password = password;

            (DataContext as AddTargetDialogViewModel).PropertyChanged += AddTargetDialog_PropertyChanged;
        }

        private void AddTargetDialog_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsGrouped matters here, and its current value is read from the view model
            // rather than from the event.
            if (e.PropertyName == "IsGrouped")
            {
                if ((DataContext as AddTargetDialogViewModel).IsGrouped)
                    SetGrouping();
                else
                    ClearGrouping();
            }
        }

        public void SetGrouping()
        {
            // The guard makes repeated calls harmless; adding the description twice would nest a
            // second level of groups.
            if (!targetsDetailsGrid.Items.GroupDescriptions.Contains(groupDescription))
            {
                targetsDetailsGrid.Items.GroupDescriptions.Add(groupDescription);
                targetsDetailsGrid.Columns[0].Visibility = Visibility.Visible;
            }
        }

        public void ClearGrouping()
        {
            // Clear removes every group description on the grid, not only this one.
            targetsDetailsGrid.Items.GroupDescriptions.Clear();
            targetsDetailsGrid.Columns[0].Visibility = Visibility.Collapsed;
        }

        private void BorderMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void SearchBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Host groups are searched in order, and the first host whose name contains the text,
            // ignoring case through ToUpper, is selected and its group expanded. The search then
            // stops, so "srv" picks "FILESRV01" even when later hosts also match.
            if (e.Key == Key.Return)
                foreach (var hg in ViewModel.ImportedHostsGroups)
                {
                    var item = hg.Hosts.FirstOrDefault(x => x.Name.ToUpper().Contains(SearchBox.Text.ToUpper()));
                    if (item != null)
                    {
                        hg.IsExpanded = true;
                        item.IsSelected = true;
                        return;
                    }
                }
        }

        private void ImportedItemsRootSelected(object sender, RoutedEventArgs e)
        {
            var tvi = e.OriginalSource as TreeViewItem;
            // An item that already has focus is skipped, so it is not focused or scrolled into
            // view again.
            if (tvi == null || tvi.IsFocused)
                return;
            tvi.Focus();
            tvi.BringIntoView();
        }

        private void targetsDetailsGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Space flips the selected share's check state.
            if (e.Key != Key.Space)
                return;
            var hdvm = targetsDetailsGrid.SelectedItem as ShareDetailModel;
            if (hdvm != null)
                hdvm.IsChecked = !hdvm.IsChecked;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The sender is a group header checkbox whose DataContext is the grid's
            // CollectionViewGroup, and every share in that group is checked.
            var checkBox = sender as FrameworkElement;
            if (checkBox != null)
            {
                var group = checkBox.DataContext as CollectionViewGroup;
                if (group != null)
                    foreach (var item in group.Items)
                        ((ShareDetailModel)item).IsChecked = true;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as FrameworkElement;
            if (checkBox != null)
            {
                var group = checkBox.DataContext as CollectionViewGroup;
                if (group != null)
                    foreach (var item in group.Items)
                        ((ShareDetailModel)item).IsChecked = false;
            }
        }

        private void CheckBox_Indeterminate(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as FrameworkElement;
            var group = checkBox.DataContext as CollectionViewGroup;
            // When the header becomes indeterminate, a group whose shares all share one state gets
            // that state re-applied, and a mixed group is left as it is. An empty group takes the
            // unchecked branch because All is true on no items.
            if (group != null && group.Items.All(x => (!((ShareDetailModel)x).IsChecked)))
            {
                CheckBox_Unchecked(sender, e);
                return;
            }
            if (group != null && group.Items.All(x => (((ShareDetailModel)x).IsChecked)))
            {
                CheckBox_Checked(sender, e);
                return;
            }
        }

        private void targetsDetailsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Each column gets a quarter of the grid width no matter how many columns there are,
            // so an 800 px grid gives 200 px per column.
            foreach (var column in targetsDetailsGrid.Columns)
            {
                column.Width = (targetsDetailsGrid.ActualWidth / 4);
            }
        }
    }
}
