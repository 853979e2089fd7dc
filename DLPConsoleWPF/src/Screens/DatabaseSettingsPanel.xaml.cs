/*
 * Holds the database connection settings and lets the user test them. Each model property is read
 * lazily from Settings.Default on first access and written back on every change; the password is
 * held decrypted in memory and stored through DLPCrypter. The panel copies the password between
 * the PasswordBox and the databaseSettings object by hand. The test button builds a SQL Server
 * connection string from the DataContext model, opens a connection and reports the result in a
 * dialog. The server search dialog writes the chosen server back into the model.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Screens
{
    public class DatabaseSettingsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each backing field stays null until its getter first runs; if the stored setting is
        /// itself null, the getter reads it again on every access.
        /// </summary>
        private string _serverName;
        private bool? _isIntegratedSecuruty;
        private string _login;
        private string _password;

        public string ServerName
        {
            get { if (_serverName == null) _serverName = Settings.Default.DefaultDBServer; return _serverName; }
            set
            {
                // Skipping equal values avoids rewriting the setting and raising a change event
                // for nothing.
                if (_serverName != value)
                {
                    _serverName = value;
                    // This only changes the in-memory setting; nothing here calls Save, so
                    // persisting it depends on code elsewhere.
                    Settings.Default.DefaultDBServer = _serverName;
                    NotifyPropertyChanged("ServerName");
                }
            }
        }

        public bool? IsIntegratedSecuruty
        {
            get
            {
                if (_isIntegratedSecuruty == null) _isIntegratedSecuruty = Properties.Settings.Default.IsDefaultIntegratedCredentials;
                return _isIntegratedSecuruty;
            }

            set
            {
                if (_isIntegratedSecuruty != value)
                {
                    _isIntegratedSecuruty = value;
                    // The setting takes a plain bool, so a null choice is stored as false.
                    Properties.Settings.Default.IsDefaultIntegratedCredentials = _isIntegratedSecuruty == true;
                    // An empty property name tells bindings that every property changed, so all
                    // fields bound to this model refresh along with the security choice.
                    NotifyPropertyChanged("");
                }
            }
        }

        public string Login
        {
            get { if (_login == null) _login = Settings.Default.DefaultDBLogin; return _login; }
            set
            {
                if (_login != value)
                {
                    _login = value;
                    Settings.Default.DefaultDBLogin = _login;
                    NotifyPropertyChanged("Login");
                }
            }
        }

        public string Password
        {
            // The stored value is passed through DLPCrypter.TryDecrypt once, and the result is
            // cached in _password for later reads.
            get { if (_password == null) _password = DLPCrypter.TryDecrypt(Settings.Default.DefaultDBPassword); return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    // Every change is written back through DLPCrypter.Encrypt, the counterpart of
                    // the read above.
                    Settings.Default.DefaultDBPassword = DLPCrypter.Encrypt(_password);
                    NotifyPropertyChanged("Password");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
    /// <summary>
    /// Interaction logic for DatabaseSettingsPanel.xaml
    /// </summary>
    public partial class DatabaseSettingsPanel : UserControl
    {
        public DatabaseSettingsPanel()
        {
            InitializeComponent();
        }

        // A PasswordBox can't be bound: the box shows the stored password and hands each change on.
        private void TboxPassword_Loaded(object sender, RoutedEventArgs e)
        {
            TboxPassword.Password = databaseSettings.Password;
        }

        /// <summary>
        /// Fires on each keystroke, so every character typed writes the model and re-encrypts the
        /// stored setting.
        /// </summary>
        private void TboxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            databaseSettings.Password = TboxPassword.Password;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DatabaseSettingsModel model = this.DataContext as DatabaseSettingsModel;
            // Does nothing when the DataContext is not a DatabaseSettingsModel.
            if (model != null)
            {
                try
                {
                    var builder = new SqlConnectionStringBuilder();
                    builder.DataSource = model.ServerName ?? string.Empty;
                    // A null choice counts as integrated security; for example, with null the
                    // login and password are ignored and Windows credentials are used.
                    if (model.IsIntegratedSecuruty == true || model.IsIntegratedSecuruty == null)
                    {
                        builder.IntegratedSecurity = true;
                    }
                    else
                    {
                        // The empty-string fallbacks keep a null value from reaching the builder's
                        // setters.
                        builder.UserID = model.Login ?? string.Empty;
                        builder.Password = model.Password ?? string.Empty;
                    }
                    string connectionString = builder.ConnectionString;
                    using (SqlConnection conn = new SqlConnection(connectionString))
                    {
                        // Opening is the actual test: a bad server name, bad credentials or a
                        // timeout throws, and so does an invalid builder value, since all of it is
                        // inside the try.
                        conn.Open();
                        conn.Close();
                    }
                }
                catch (Exception)
                {
                    var _messageDialog = new MessageDialog()
                    {
                        Title = "Test Failed",
                        Prompt = "DB Connection Settings is not valid",
                        Kind = MessageDialog.DialogKind.dkOK
                    };

                    _messageDialog.ShowDialog();
                    // Returning here keeps the success dialog below from appearing after a
                    // failure.
                    return;
                }
                var messageDialog = new MessageDialog()
                {
                    Title = "Test Successfull",
                    Prompt = "DB Connection Settings is valid",
                    Kind = MessageDialog.DialogKind.dkOK
                };

                messageDialog.ShowDialog();

            }
        }

        private void FindServers_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SelectDatabaseEngineDialog();
            // Setting the owner makes the dialog modal over, and centred relative to, the window
            // hosting this panel.
            dlg.Owner = Window.GetWindow(this);
            var result = dlg.ShowDialog();
            DatabaseSettingsModel model = this.DataContext as DatabaseSettingsModel;
            if (model != null)
            {
                // ShowDialog returns a nullable bool; only a confirmed choice (true) replaces
                // ServerName, and that setter also writes the default server setting.
                if (result == true)
                {
                    model.ServerName = dlg.Value;
                }
            }
        }
    }
}
