/*
 * Exposes the default network login and password kept in application settings to WPF bindings,
 * loading each lazily from Settings.Default and writing every change straight back. The password
 * is held in memory as returned by DLPCrypter.TryDecrypt and is stored through DLPCrypter.Encrypt.
 * RefreshViewModel raises change notifications that make bound views re-read both values from
 * settings.
 */
using System;
using System.ComponentModel;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Screens
{
    public class NetworkDefaultCredentialsModel : INotifyPropertyChanged
    {
        #region Fields (4) 

        private string _login;
        private string _password;
        private bool _isDefault;
        /// <summary>
        /// One-shot flag set by RefreshViewModel; a getter that sees it reloads from settings and
        /// then clears it.
        /// </summary>
        private bool toRefresh = false;

        #endregion Fields 

        #region Properties (4) 

        public string Login
        {
            get
            {
                if (_login == null || toRefresh)
                {
                    _login = Settings.Default.DefaultLogin;
                    if (_login == null) _login = "";
                    // A blank or whitespace-only login such as "  " sets IsDefault; a non-blank
                    // login clears it and notifies only when the state actually flips.
                    if (_login.Trim() == "")
                    {
                        _isDefault = true;
                        NotifyPropertyChanged("IsDefault");
                        NotifyPropertyChanged("IsCustom");
                    }
                    else if (_isDefault)
                    {
                        _isDefault = false;
                        NotifyPropertyChanged("IsDefault");
                        NotifyPropertyChanged("IsCustom");
                    }
                    // Cleared here, so a later Password read in the same refresh would not reload
                    // unless the flag is set again.
                    toRefresh = false;
                }
                return _login;
            }
            set
            {
                if (_login != value)
                {
                    _login = value;
                    // The setter does not recompute IsDefault; that only happens when the getter
                    // reloads from settings.
                    Settings.Default.DefaultLogin = _login;
                    NotifyPropertyChanged("Login");
                }
            }
        }


        public string Password
        {
            get
            {
                if (_password == null || toRefresh)
                {
                    _password = DLPCrypter.TryDecrypt(Settings.Default.DefaultPassword);
                    toRefresh = false;
                }
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    Settings.Default.DefaultPassword = DLPCrypter.Encrypt(_password);
                    NotifyPropertyChanged("Password");
                }
            }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
        }

        public bool IsCustom
        {
            get { return !_isDefault; }
        }

        #endregion Properties 

        public void RefreshViewModel()
        {  
            toRefresh = true;
            NotifyPropertyChanged("Login");
            // Set again because a listener reading Login during the previous notification has
            // already cleared the flag.
            toRefresh = true;
            NotifyPropertyChanged("Password");
        }

        #region INotifyPropertyChanged Members (1) 

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members 

        #region Other methods (1) 

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion Other methods 


         
    }
}
