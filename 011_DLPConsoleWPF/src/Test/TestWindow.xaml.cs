using System.Windows;

namespace DLPConsoleWPF.Test
{
    /// <summary>
    /// The window the console opens alone with --testform (no licensing, scanner or database).
    /// </summary>
    public partial class TestWindow : Window
    {
        public TestWindow()
        {
            InitializeComponent();
        }
    }
}
