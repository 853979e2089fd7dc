/*
 * Code-behind for a control whose close link shuts the window hosting it and reports the dialog as
 * cancelled.
 */
using System.Windows;
using System.Windows.Controls;

namespace DLPConsoleWPF.Screens.LicensingSettings
{
    /// <summary>
    /// Interaction logic for ConnectionErrorControl.xaml
    /// </summary>
    public partial class ConnectionErrorControl : UserControl
    {
        public ConnectionErrorControl()
        {
            InitializeComponent();
        }

        private void linkClose_Click(object sender, RoutedEventArgs e)
        {
            Window wnd = Window.GetWindow(this);
            // GetWindow yields null when the control is not inside a window, and the type test
            // rejects that; only an active window is closed, with DialogResult false marking it as
            // cancelled.
            if (wnd is Window && wnd.IsActive == true)
            {
                wnd.DialogResult = false;
                wnd.Close();
            }
        }
    }
}
