using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens.ScanSettings
{
    /// <summary>
    /// A scan's targets: a host, group, share, folder or drive picked in the tree (Add or a double
    /// click), shares checked in AddTargetDialog, and the resulting targets.
    /// </summary>
    public partial class ScanSettingsTargetsView : UserControl
    {
        public ScanSettingsTargetsView()
        {
            InitializeComponent();
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Add(availableTree.SelectedItem as TargetDefinitionViewModel);
        }

        private void NodeMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
                ViewModel.Add(((FrameworkElement)sender).DataContext as TargetDefinitionViewModel);
        }

        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Remove(definitionsList.SelectedItem as ScanTargetDefinition);
        }

        private void AddTargetsClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.Scan == null)
                return;
            var allHosts = DLPNetworkModel.Instance.AllHostsGroup;
            var dialog = new Dialogs.AddTargetDialog.AddTargetDialog(allHosts.Login, allHosts.Password) { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true)
                ViewModel.AddShares(dialog.ViewModel.GetCheckedTargets());
        }
    }
}
