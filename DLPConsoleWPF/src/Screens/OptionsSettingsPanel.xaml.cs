using System.Windows.Controls;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The scanner options page of the settings dialog: it edits Settings.Default directly, which
    /// the dialog saves on OK and reloads on Cancel.
    /// </summary>
    public partial class OptionsSettingsPanel : UserControl
    {
        public OptionsSettingsPanel()
        {
            InitializeComponent();
        }
    }
}
