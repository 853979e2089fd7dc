using System.Windows;

namespace DLPConsoleWPF
{
    /// <summary>
    /// Temporary: what the panels use of the main window while MasterPage.xaml(.cs) waits for them
    /// (they use each other). Deleted in the commit that brings MasterPage in.
    /// </summary>
    public partial class MasterPage : Window
    {
        public static MasterPage CurrentMasterPage { get; set; }
    }
}
