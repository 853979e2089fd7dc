/*
 * Shared RoutedCommand instances, each named and owned by Commands, that views raise and that
 * command bindings up the element tree handle. The static fields give every sender and binding the
 * same object to match on.
 */
using System.Windows.Input;

namespace DLPConsoleWPF.Common
{
    public partial class Commands
    {
        /// <summary>
        /// Routed commands are matched by instance, not by the name string.
        /// </summary>
        public static RoutedCommand Navigate = new RoutedCommand("Navigate", typeof(Commands));

        public static RoutedCommand NotifyHostSelected = new RoutedCommand("NotifyHostSelected", typeof(Commands));

        public static RoutedCommand NotifyHostDeselected = new RoutedCommand("NotifyHostDeselected", typeof(Commands));
        // Define the commands
        public static RoutedCommand SelectHost = new RoutedCommand("SelectHost", typeof(Commands));
        public static readonly RoutedCommand RenameGroup = new RoutedCommand("RenameGroup", typeof(Commands));

        /// <summary>
        /// CmdUpdateHelpText and UpdateHelpText point to one command instance, so a binding under
        /// either name handles a raise made through the other.
        /// </summary>
        public static RoutedCommand CmdUpdateHelpText = new RoutedCommand("CmdUpdateHelpText", typeof(Commands));
        // MasterPage binds it under this name.
        public static RoutedCommand UpdateHelpText = CmdUpdateHelpText;

        // Raised by the scan and host summaries with what their details page is to show.
        public static RoutedCommand ShowDetailsFromScanSummary = new RoutedCommand("ShowDetailsFromScanSummary", typeof(Commands));
        public static RoutedCommand ShowDetailsFromHostSummary = new RoutedCommand("ShowDetailsFromHostSummary", typeof(Commands));

        public static RoutedCommand CreateScanForHost = new RoutedCommand("CreateScanForHost", typeof(Commands));
    }
}
