/*
 * Code-behind for a user control whose only logic is loading its XAML-defined content.
 */
using DLPConsoleWPF.HostGrid;
using System.Windows.Controls;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// Interaction logic for HostsGridPanel.xaml
    /// </summary>
    public partial class HostsGridPanel : UserControl
    {
        public HostsGridPanel()
        {
            InitializeComponent();
        }
    }
}
