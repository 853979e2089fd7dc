/*
 * Pairs an options control, whose code-behind only loads its markup, with a view model that
 * exposes two timeout settings from the application's Settings.Default. Each getter rereads its
 * setting into the backing field. Each setter writes a changed value back to the in-memory setting
 * and raises PropertyChanged. Nothing here calls Save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;


namespace DLPConsoleWPF.Screens.AdvancedSettings
{
	public partial class AccessCheckOptions : UserControl
	{
		public AccessCheckOptions()
		{
			this.InitializeComponent();
		}
	}

    public class AccessCheckOptionsViewModel : INotifyPropertyChanged
    {
        private int _checkOfflineTimeout;
        public int CheckOfflineTimeout
        {
            get
            {
                _checkOfflineTimeout = DLPConsoleWPF.Properties.Settings.Default.CheckOfflineTimeout;
                return _checkOfflineTimeout;
            }
            set
            {
                // The comparison is against the value last read or written, because the getter
                // refreshes the field on every read.
                if (_checkOfflineTimeout != value)
                {
                    _checkOfflineTimeout = value;
                    DLPConsoleWPF.Properties.Settings.Default.CheckOfflineTimeout = value;
                    NotifyPropertyChanged("CheckOfflineTimeout");
                }
            }
        }

        private int _checkAccessDeniedTimeout;
        public int CheckAccessDeniedTimeout
        {
            get
            {
                _checkAccessDeniedTimeout = DLPConsoleWPF.Properties.Settings.Default.CheckAccessDeniedTimeout;
                return _checkAccessDeniedTimeout;
            }
            set
            {
                // Follows the same read-through and write-back pattern as CheckOfflineTimeout,
                // using its own setting.
                if (_checkAccessDeniedTimeout != value)
                {
                    _checkAccessDeniedTimeout = value;
                    DLPConsoleWPF.Properties.Settings.Default.CheckAccessDeniedTimeout = value;
                    NotifyPropertyChanged("CheckAccessDeniedTimeout");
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
}
