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
            // Main showed the splash before it opened this window instead of the main one.
            Loaded += (sender, e) => Splash.Global.CloseSplash();
        }
    }
}
