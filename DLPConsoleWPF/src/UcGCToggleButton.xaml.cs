using System.Windows.Controls;

namespace DLPConsoleWPF
{
    /// <summary>
    /// The main window's configuration button: its Button is checked while the global settings
    /// are open; a click bubbles up as ButtonBase.Click.
    /// </summary>
    public partial class UcGCToggleButton : UserControl
    {
        public UcGCToggleButton()
        {
            InitializeComponent();
        }
    }
}
