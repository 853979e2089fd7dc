/*
 * Login dialog that either sets a new database password, when the gSet panel is visible, or checks
 * an entered one. A password is checked by storing it in DLPDbContext.Password and reading the
 * Patterns table; a failure drops the context instance. On success the password is encrypted with
 * AesCrypto and passed to the scanner as a --dbkey argument. In login mode the same encrypted
 * value is also written to the "DBKey" registry value, or cleared there, depending on the remember
 * box. On load a remembered key is decrypted into the password box, and a one-second timer counts
 * down on the OK button before logging in by itself; typing, unchecking remember, OK or Cancel
 * stop the countdown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Timers;
using Microsoft.Win32;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core.Scanning;
using DLPConsoleWPF.Dialogs;
using MiteVex.Common.Util;
using NLog;

namespace DLPConsoleWPF
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window, INotifyPropertyChanged
    {
        public Login()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            Topmost = false;
            
            // The window is its own DataContext so XAML bindings such as OkButtonText resolve
            // here; it is set before InitializeComponent loads those bindings.
            this.DataContext = this;
            
            this.InitializeComponent();
        }

        private string _okButtonText = "OK";
        /// <summary>
        /// Countdown length: 5 ticks of 1000 ms give about five seconds before automatic login.
        /// </summary>
        private int _numTicks = 5;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, which is why the handler reaches UI
        /// state through the Dispatcher.
        /// </summary>
        readonly Timer _autoLoginTimer = new Timer(1000);

        public string OkButtonText
        {
            get { return _okButtonText; }
            set
            {
                if (_okButtonText != value)
                {
                    _okButtonText = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("OkButtonText"));
                    }
                }
            }
        }

        /// <summary>
        /// OkButton click event handler. 
        /// </summary>
        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Stops the countdown so a manual OK does not also trigger a second automatic login.
            _autoLoginTimer.Stop();

            // A visible gSet panel means set-password mode; otherwise the entered password is
            // checked.
            if (gSet.Visibility == Visibility.Visible)
            {
                using (WaitCursor w = new WaitCursor(Cursors.AppStarting))
                {
                    // check if passwords was entered and don't empty
                    if (string.IsNullOrEmpty(pbSetPassword.Password.Trim()))
                    {
                        MessageDialog cv = new MessageDialog { Kind = MessageDialog.DialogKind.dkOK, Title = "Password error", Prompt = "Password can not be empty." };
                        cv.ShowDialog();
                        pbSetPassword.Focus();
                    }
                    else if (!pbSetPassword.Password.Equals(pbRetypePassword.Password, StringComparison.CurrentCulture))
                    {
                        MessageDialog cv = new MessageDialog { Kind = MessageDialog.DialogKind.dkOK, Title = "Password check error", Prompt = "Values in set password and in retype password don't match." };
                        cv.ShowDialog();
                        pbRetypePassword.Focus();
                        pbRetypePassword.SelectAll();
                    }
                    else
                    {
                        // Save password into singleton object
                        DLPDbContext.Password = pbSetPassword.Password;
						// The crypto setup call runs before each AesCrypto use. Set-password mode
						// passes the key to the scanner but does not touch the registry.
						DLPCommon._3dparty.Mitevex.AesCryptoInit.InitAc();
						string encrypted = AesCrypto.Encrypt(1, pbSetPassword.Password);
						DLPScanner.AddAdditionalScannerArgs("--dbkey " + encrypted);
						// Setting DialogResult closes the dialog and returns true from ShowDialog.
						DialogResult = true;
                    }
                }
            }
            else
            {
                DoLogin();
            }
        }

        /// <summary>
        /// CancelButton click event handler. 
        /// </summary>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Only stops the countdown here.
            _autoLoginTimer.Stop();
        }

        private void DoLogin()
        {
            using (WaitCursor w = new WaitCursor(Cursors.AppStarting))
            {
                // check if password was entered and don't empty
                if (string.IsNullOrEmpty(pbPassword.Password.Trim()))
                {
                    MessageDialog cv = new MessageDialog { Kind = MessageDialog.DialogKind.dkOK, Title = "Password error", Prompt = "Password can not be empty." };
                    cv.ShowDialog();
                    pbPassword.Focus();
                }
                else
                {
                    // try to get stored PatternDefinitions
                    // if occurs exception => password is incorrect
                    bool passwordIsCorrect = false;
                    // Any exception while reading Patterns counts as a wrong password. ToList
                    // returns a list, so any read that succeeds counts as correct.
                    try
                    {
                        DLPDbContext.Password = pbPassword.Password;
                        var patternsDefinitions = DLPDbContext.Instance.Patterns.ToList();
                        if (patternsDefinitions != null)
                        {
                            passwordIsCorrect = true;
                        }
                    }
                    catch
                    {
                        passwordIsCorrect = false;
                    }
                    if (!passwordIsCorrect)
                    {
                        // Dropping the instance lets the next attempt build a fresh context with
                        // the new password.
                        DLPDbContext.DropInstance();
                        MessageDialog cv = new MessageDialog {Kind = MessageDialog.DialogKind.dkOK, Title = "Password error", Prompt = "Incorrect password"};
                        cv.ShowDialog();
                        pbPassword.Focus();
                        pbPassword.SelectAll();
                    }
                    else
                    {
						DLPCommon._3dparty.Mitevex.AesCryptoInit.InitAc();
						string encrypted = AesCrypto.Encrypt(1, pbPassword.Password);
						DLPScanner.AddAdditionalScannerArgs("--dbkey " + encrypted);
						// When remember is unchecked the stored value is overwritten with an empty
						// string, which Window_Loaded treats as nothing remembered.
						if (cbRemember.IsChecked == true)
						{
							// When no key is returned, nothing is stored.
							RegistryKey key = App.GetStealthSeekKey(true);
							if (key != null)
							{
								key.SetValue("DBKey", encrypted, RegistryValueKind.String);
							}
						}
						else
						{
							RegistryKey key = App.GetStealthSeekKey(true);
							if (key != null)
							{
								key.SetValue("DBKey", "", RegistryValueKind.String);
							}
						}
						DialogResult = true;
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs events)
        {
            Activate();
            this.Focus();

            // Hides the splash unless the NoSplash option is set.
            if (!ProgramOptions.Instance.NoSplash)
            {
                logger.Debug("Main()=> Hiding splash");
                Splash.Global.HideSplash();
                logger.Debug("Main()=> Hiding splash done");
            }

            // In set-password mode the remembered key and the countdown are skipped.
            if (gSet.Visibility == Visibility.Visible)
            {
                pbSetPassword.Focus();
                return;
            }

            RegistryKey rk = App.GetStealthSeekKey(true);
            if (rk != null)
            {
                // A non-empty "DBKey" value is decrypted back into the password box and ticks the
                // remember box, which starts the countdown below.
                var pass = rk.GetValue("DBKey") as string;
                if (!string.IsNullOrEmpty(pass))
                {
					DLPCommon._3dparty.Mitevex.AesCryptoInit.InitAc();
					pbPassword.Password = AesCrypto.Decrypt(pass);
                    cbRemember.IsChecked = true;
                }
            }

            pbPassword.Focus();
            pbPassword.SelectAll();

            if (cbRemember.IsChecked == true)
            {
                // Each tick lowers the count and updates the label. Example: the label shows "OK -
                // 5", then "OK - 4" one second later; at the fifth tick the count hits 0, the
                // timer stops and login is queued.
                _autoLoginTimer.Elapsed += (o, e) =>
                                               {
                                                   _numTicks--;
                                                   Dispatcher.BeginInvoke(new Action<string>(s => OkButtonText = s),
                                                                          string.Format("OK - {0}", _numTicks));
                                                   if (_numTicks == 0)
                                                   {
                                                       _autoLoginTimer.Stop();
                                                       // Invoke waits until "Logging in" is shown before
                                                       // DoLogin is queued on the UI thread.
                                                       Dispatcher.Invoke(new Action<string>(s => OkButtonText = s), string.Format("Logging in"));
                                                       Dispatcher.BeginInvoke(new Action(DoLogin));
                                                   }
                                               };
                // Shows the full count before the first tick arrives.
                OkButtonText = string.Format("OK - {0}", _numTicks);
                _autoLoginTimer.Start();
            }
            else
            {
                OkButtonText = "OK";
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any edit to the password cancels the countdown and restores the plain label.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            _autoLoginTimer.Stop();
            OkButtonText = "OK";
        }

        /// <summary>
        /// Unchecking remember cancels a running countdown the same way.
        /// </summary>
        private void OnSavePasswordUnchecked(object sender, RoutedEventArgs e)
        {
            _autoLoginTimer.Stop();
            OkButtonText = "OK";
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
