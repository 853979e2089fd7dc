/*
 * Code-behind for a credentials panel: focusing the login or password box selects its text, and
 * the password box is filled from and written back to defaultCredentials by hand.
 */
using System.Windows.Controls;
using System.Windows;

namespace DLPConsoleWPF.Screens
{
	public partial class NetworkCredentialsPanel : UserControl
	{
		public NetworkCredentialsPanel()
		{
			InitializeComponent();
		}

        private void TboxLogin_GotFocus(object sender, RoutedEventArgs e)
        {
            // Both kinds are checked because PasswordBox does not derive from TextBoxBase, so each
            // needs its own SelectAll call.
            if (sender is TextBox)
                (sender as TextBox).SelectAll();
            else if (sender is PasswordBox)
                (sender as PasswordBox).SelectAll();
        }

        // A PasswordBox can't be bound: the box shows the stored password and hands each change on.
        private void TboxPassword_Loaded(object sender, RoutedEventArgs e)
        {
            TboxPassword.Password = defaultCredentials.Password;
        }

        private void TboxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            defaultCredentials.Password = TboxPassword.Password;
        }
	}
}
