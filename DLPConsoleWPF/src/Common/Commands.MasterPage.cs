/*
 * Gives MasterPage's command bindings names on the shared Commands class for the very
 * RoutedCommand objects that the host group view model, the scans panel view model and the host
 * add/remove menu raise. A command binding matches the command object it is given, so each field
 * must keep pointing at the panel's own field; a new RoutedCommand with the same name would not be
 * handled.
 */
using System.Windows.Input;
using DLPConsoleWPF.HostPanel;
using DLPConsoleWPF.ScansPanel;

namespace DLPConsoleWPF.Common
{
    /// <summary>
    /// The commands MasterPage binds under these names are the objects the panels raise.
    /// </summary>
    public partial class Commands
    {
        public static RoutedCommand NotifyHostGroupSelected = HostGroupViewModel.NotifyHostGroupSelected;
        /// <summary>
        /// Several names here differ from the panel field they alias, e.g. this one and
        /// AddSingleHost (ImportSingleHost), so search by the right-hand side.
        /// </summary>
        public static RoutedCommand NotifyScanSelected = ScansPanelViewModel.NotifyScanSelectionChanged;

        /// <summary>
        /// The menu commands below are all raised by UcHostsAddRemoveMenu.
        /// </summary>
        public static RoutedCommand CreateNewHostGroup = UcHostsAddRemoveMenu.CreateNewGroup;
        public static RoutedCommand DiscoverMicrosoftNetworks = UcHostsAddRemoveMenu.DiscoverMicrosoftNetworks;
        public static RoutedCommand AddSingleHost = UcHostsAddRemoveMenu.ImportSingleHost;
        public static RoutedCommand ImportHostsFromIPRange = UcHostsAddRemoveMenu.ImportHostsFromIPRange;
        public static RoutedCommand ImportHostsFromAD = UcHostsAddRemoveMenu.ImportHostsFromAD;
        public static RoutedCommand ImportHostsFromFile = UcHostsAddRemoveMenu.ImportHostsFromFile;
        public static RoutedCommand RemoveHostFromSystem = UcHostsAddRemoveMenu.RemoveHostFromSystem;
        public static RoutedCommand RemoveHostFromGroup = UcHostsAddRemoveMenu.RemoveHostFromGroup;
        public static RoutedCommand RemoveGroup = UcHostsAddRemoveMenu.RemoveGroup;
        public static RoutedCommand RemoveGroupFromSystem = UcHostsAddRemoveMenu.RemoveGroupFromSystem;
        public static RoutedCommand AddHostToGroup = UcHostsAddRemoveMenu.AddHostToGroup;
        public static RoutedCommand AddHostToNewGroup = UcHostsAddRemoveMenu.AddHostToNewGroup;
        public static RoutedCommand RenameHostGroup = UcHostsAddRemoveMenu.RenameHostGroup;
    }
}
